/*
 * COM-visible counterparts of the editor root and the host handler, used across the native
 * boundary. PreserveSig makes each method return its value directly instead of an HRESULT.
 * Parameter descriptions arrive one per PreInitialize_AddParameterInfo call, by reference, before
 * Initialize, and the host and version names travel as UTF-16 strings. State crosses as raw
 * memory: the caller asks GetStateDataSize, allocates that many bytes, then passes the buffer to
 * GetStateData, and SetStateData reads numBytes from the buffer it is given.
 */
using System.Runtime.InteropServices;

namespace ArcTraxEditor.RootComWrapper
{
    [Guid("DA763A33-DA2C-482D-B60B-A2D94CDC50A8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IAxeSynthesizerEditorRoot
    {
        [PreserveSig]
        bool PreInitialize_GetParameterExposureOption();

        [PreserveSig]
        void PreInitialize_AddParameterInfo(ref AxeParameterInfo paramInfo);

        [PreserveSig]
        void Initialize(IAxeEditorHostHandler hostHandler, bool isVstMode, [In][MarshalAs(UnmanagedType.LPWStr)] string hostName, [In][MarshalAs(UnmanagedType.LPWStr)] string appVersionName, bool is64bit);

        [PreserveSig]
        void Terminate();

        [PreserveSig]
        void GetDesiredEditorSize(out int w, out int h);

        [PreserveSig]
        void OnEditorSizeChangedByHost(int width, int height);

        [PreserveSig]
        void OpenEditor(nint hwndPtr);

        [PreserveSig]
        void CloseEditor();

        [PreserveSig]
        System.Windows.Controls.UserControl GetRootPane();

        [PreserveSig]
        double GetParameter(int paramId);

        [PreserveSig]
        void SetParameter(int paramId, double value);

        [PreserveSig]
        void StartSession();

        [PreserveSig]
        void EndSession();

        [PreserveSig]
        int GetStateDataSize();

        [PreserveSig]
        void GetStateData(nint dataBuffer, int numBytes);

        [PreserveSig]
        void SetStateData(nint dataBuffer, int numBytes);
    }

    [Guid("D1D8D9CF-C3BF-4CF6-84A9-F229D872D56E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IAxeEditorHostHandler
    {
        [PreserveSig]
        void ParamEditBegin(int paramId);

        [PreserveSig]
        void ParamEditEnd(int paramId);

        [PreserveSig]
        void ParamEditPerform(int paramId, double value);

        /// <summary>
        /// pDataBuf points to memory the callee fills, and its length is not passed. Both sides
        /// must therefore agree on the size for each id.
        /// </summary>
        [PreserveSig]
        void GetArrayDataValues(int paramId, nint pDataBuf, uint systemTick);

        [PreserveSig]
        ulong GetAudioTaskElapsedClock();

        [PreserveSig]
        void RequestResizeView();

        [PreserveSig]
        void SendPlayingNote(int noteNumber, bool state, double velocity);
    }
}
