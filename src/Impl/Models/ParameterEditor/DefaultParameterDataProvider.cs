/*
 * Builds the default program image on first read and caches it for later reads. The image is a
 * four-word header followed by one packed word per program-data parameter, converted to bytes. The
 * parameter list must be initialized beforehand.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using System;
using System.Linq;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
	//*******************************************************

	internal class DefaultParameterDataProvider
	{
		private byte[] defaultParameterData = null;

		public const uint ProgramHeaderMagicNumber = 0xa7cf_7a20;

		public uint[] MakeProgramHeaderBuffer()
		{
			return new uint[] {
				ProgramHeaderMagicNumber,
				ArcTraxEditor.Impl.AppGlobal.EnvironmentInfo.AppVersionBinaryCode,
				10,
				0
			};
		}

		public byte[] DefaultParameterData
		{
			get {
				if (defaultParameterData == null) {
					uint[] prefix = MakeProgramHeaderBuffer();

					ParameterValueCodePacker packer = new ParameterValueCodePacker();
					// Each parameter is packed at its default value using its own step count.
					uint[] initVals = ArcTraxParameterDefinitionProvider.Instance.ParameterInfos
						.Where(pr => pr.IsProgramData)
						.Select(pr => packer.WriteParameterToPackedDataValue(pr, pr.StepCount, pr.DefaultValue))
						.ToArray();

					uint[] valueArray = prefix.Concat(initVals).ToArray();
					byte[] packed = new byte[valueArray.Length * 4];
					// BlockCopy copies each uint's raw bytes in machine byte order, 4 bytes per
					// word. For example, 4 header words plus 20 parameters give 96 bytes.
					Buffer.BlockCopy(valueArray, 0, packed, 0, packed.Length);

					defaultParameterData = packed;
					Utils.Confirm(defaultParameterData.Length != 0);
				}

				return defaultParameterData;
			}
		}

		public static DefaultParameterDataProvider Instance { get; } = new DefaultParameterDataProvider();
	}
}
