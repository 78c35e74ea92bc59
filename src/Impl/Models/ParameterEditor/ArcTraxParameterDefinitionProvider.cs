/*
 * Holds one shared array of parameter descriptions, set by Initialize and read elsewhere, for
 * example when building default program data.
 */
using ArcTraxEditor.Taltavio;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
	internal class ArcTraxParameterDefinitionProvider
	{
		public AxmParameterInfo[] ParameterInfos { get; private set; }

		public void Initialize(AxmParameterInfo[] parameterInfos)
		{
			ParameterInfos = parameterInfos;
		}

		public static ArcTraxParameterDefinitionProvider Instance { get; } = new ArcTraxParameterDefinitionProvider();
	}
}
