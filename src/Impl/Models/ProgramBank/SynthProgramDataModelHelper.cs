using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models.ParameterEditor;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    class SynthProgramDataModelHelper
    {
        /// <summary>
        /// Default program data used to initialize SynthProgramDataModel.
        /// </summary>
        public static byte[] DefaultData { get { return DefaultParameterDataProvider.Instance.DefaultParameterData; } }

        /// <summary>
        /// Default program name.
        /// </summary>
        public static string DefaultProgramName = "--------";

        /// <summary>
        /// Version code used in program file and preset file data header.
        /// </summary>
        public static string VersionCode { get { return EnvironmentInfo.AppVersionConfigCode; } }
    }
}
