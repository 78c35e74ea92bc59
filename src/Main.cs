using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ColorEdit;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels;
using ArcTraxEditor.Impl.Views;
using ArcTraxEditor.Impl.Views.Panes;
using ArcTraxEditor.RootComWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ArcTraxEditor
{
    /// <summary>
    /// The editor root that the host drives. Everything but OpenEditor, CloseEditor and GetRootPane
    /// runs without touching a WPF type, so the host can use the editor without its window.
    /// </summary>
    public class SynthesizerEditorRoot : IAxmSynthesizerEditorRoot
    {
        // The size that the root pane is laid out in, which EditorPanelWidth scales.
        public const int DesignWidth = 1000;
        public const int DesignHeight = 560;
        public const int DesignKeyboardHeight = 120;

        IAxmEditorHostHandler hostHandler;
        internal SynthEditorModelRoot ModelRoot => modelRoot;
        SynthEditorModelRoot modelRoot;
        SynthEditorViewModelRoot viewModelRoot;
        SynthRootEditorPane rootPane;
        HwndSource hwndSource;
        DispatcherTimer animationTimer;
        bool isEditorShown;

        CommonConfigModel Config => CommonConfigModel.Instance;

        public bool PreInitialize_GetParameterExposureOption()
        {
            ExtensionConfigModel.Instance.LoadConfig();
            return ExtensionConfigModel.Instance.ExposeAllParametersToHost.Value;
        }

        public void Initialize(IAxmEditorHostHandler hostHandler, AxmParameterInfo[] parameterInfos, bool isVstMode, string hostName, string appVersionName, bool is64bit)
        {
            EnvironmentInfo.CheckFirstTimeLaunch();
            EnvironmentInfo.Setup(hostName, appVersionName, isVstMode);
            AppDialogs.CommonCaption = SynthDefinition.SynthName;
            ArcTraxParameterDefinitionProvider.Instance.Initialize(parameterInfos);
            CommonConfigManager.Instance.Initialize(hostName);
            TextDefinitionModel.Instance.CurrentLanguage = CommonConfigManager.Instance.Language;
            ProgramBankSharedModelsRoot.Initialize();
            this.hostHandler = hostHandler;
            modelRoot = new SynthEditorModelRoot(hostHandler);
        }

        public void Terminate()
        {
            if (isEditorShown)
            {
                CloseEditor();
            }
            modelRoot = null;
            hostHandler = null;
        }

        public void GetDesiredEditorSize(out int w, out int h)
        {
            w = Config.EditorPanelWidth.Value;
            int designHeight = DesignHeight + (Config.IsScreenKeyboardVisible.Value ? DesignKeyboardHeight : 0);
            h = w * designHeight / DesignWidth;
        }

        public void OnEditorSizeChangedByHost(int width, int height)
        {
            Config.EditorPanelWidth.Value = width;
        }

        public double GetParameter(int paramId) => modelRoot.ParamEditorModel.GetParameter(paramId);

        public void SetParameter(int paramId, double value) => modelRoot.ParamEditorModel.SetParameter(paramId, value);

        public byte[] GetStateData() => modelRoot.BankDomainModel.GetStateData();

        public void SetStateData(byte[] dataBytes) => modelRoot.BankDomainModel.SetStateData(dataBytes);

        public void StartSession()
        {
            modelRoot.Connect();
        }

        public void EndSession()
        {
            modelRoot.Disconnect();
            CommonConfigManager.Instance.Language = TextDefinitionModel.Instance.CurrentLanguage;
            CommonConfigManager.Instance.SaveConfig();
            ExtensionConfigModel.Instance.SaveConfig();
            ProgramBankSharedModelsRoot.SaveConfig();
            if (viewModelRoot != null)
            {
                SaveUserColors();
            }
        }

        public void OpenEditor(nint hwndPtr)
        {
            var pane = GetRootPane();
            GetDesiredEditorSize(out var width, out var height);
            var parameters = new HwndSourceParameters("SynthEditor", width, height)
            {
                ParentWindow = hwndPtr,
                WindowStyle = 0x40000000 | 0x10000000, // WS_CHILD | WS_VISIBLE
            };
            hwndSource = new HwndSource(parameters) { RootVisual = pane, SizeToContent = SizeToContent.WidthAndHeight };
        }

        public System.Windows.Controls.UserControl GetRootPane()
        {
            if (rootPane == null)
            {
                viewModelRoot = new SynthEditorViewModelRoot(modelRoot);
                rootPane = new SynthRootEditorPane { DataContext = viewModelRoot, AllowDrop = true, Focusable = true };
                rootPane.SetupDynamicColoring();
                if (File.Exists(ColorEditorModel.UserColorConfigFilePath))
                {
                    ColorEditorModel.Instance.LoadDataFromFile(ColorEditorModel.UserColorConfigFilePath, false);
                }
                viewModelRoot.ColorEditPaneViewModel.ConstructColorEntries();
                rootPane.KeyDown += (s, e) => modelRoot.ScreenKeyboardModel.HandleVirtualKeyInput(e.Key, true);
                rootPane.KeyUp += (s, e) => modelRoot.ScreenKeyboardModel.HandleVirtualKeyInput(e.Key, false);
                rootPane.Drop += RootPane_Drop;
                rootPane.PreviewMouseDown += (s, e) => rootPane.Focus();
            }
            if (!isEditorShown)
            {
                isEditorShown = true;
                viewModelRoot.Connect();
                rootPane.Connect();
                Config.EditorPanelWidth.ValueChanged += hostHandler.RequestResizeView;
                Config.IsScreenKeyboardVisible.ValueChanged += hostHandler.RequestResizeView;
                animationTimer = TimerHelper.SetIntervalTimer(33, ProcessAnimationFrame);
            }
            return rootPane;
        }

        public void CloseEditor()
        {
            if (!isEditorShown)
            {
                return;
            }
            isEditorShown = false;
            animationTimer.Stop();
            Config.EditorPanelWidth.ValueChanged -= hostHandler.RequestResizeView;
            Config.IsScreenKeyboardVisible.ValueChanged -= hostHandler.RequestResizeView;
            modelRoot.ScreenKeyboardModel.StopAllVirtualNotes();
            rootPane.Disconnect();
            viewModelRoot.Disconnect();
            SaveUserColors();
            hwndSource?.Dispose();
            hwndSource = null;
        }

        void SaveUserColors()
        {
            ColorEditorModel.Instance.SaveDataToFile(ColorEditorModel.UserColorConfigFilePath, false);
        }

        void ProcessAnimationFrame()
        {
            if (Config.IsAnimationOn.Value)
            {
                modelRoot.ParamEditorModel.ProcessAnimationFrame();
                modelRoot.ScreenKeyboardModel.ProcessAnimationFrame();
            }
        }

        async void RootPane_Drop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0];
            foreach (var file in files)
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".xml") await ExternalBankImportionHelper.Instance.TryImportBankFromSingleXmlFile(file);
                if (ext == ".zip") await ExternalBankImportionHelper.Instance.TryImportBanksFromZipFile(file);
            }
        }
    }

    /// <summary>
    /// The COM form of the root: descriptions arrive one a call before Initialize, and state
    /// crosses through the caller's buffers.
    /// </summary>
    [ComVisible(true)]
    public class SynthesizerEditorComRoot : IAxeSynthesizerEditorRoot
    {
        internal SynthesizerEditorRoot Root => root;
        readonly SynthesizerEditorRoot root = new SynthesizerEditorRoot();
        readonly List<AxmParameterInfo> parameterInfos = new List<AxmParameterInfo>();
        byte[] stateData;

        public bool PreInitialize_GetParameterExposureOption() => root.PreInitialize_GetParameterExposureOption();

        public void PreInitialize_AddParameterInfo(ref AxeParameterInfo info)
        {
            var texts = new nint[info.SelectionDisplayTextCount];
            Marshal.Copy(info.SelectionDisplayTexts, texts, 0, texts.Length);
            var codes = new int[info.SelectionValueCodeCount];
            Marshal.Copy(info.SelectionValueCodes, codes, 0, codes.Length);
            parameterInfos.Add(new AxmParameterInfo
            {
                ParameterId = info.ParameterId,
                ParameterName = Marshal.PtrToStringUni(info.ParameterName),
                DefaultValue = info.DefaultValue,
                StepCount = info.StepCount,
                IsProgramData = info.IsProgramData,
                IsExposed = info.IsExposed,
                SelectionValueCodes = info.SelectionValueCodeCount > 0 ? codes : null,
                SelectionDisplayTexts = info.SelectionDisplayTextCount > 0 ? texts.Select(p => Marshal.PtrToStringUni(p)).ToArray() : null,
                AltStepCount = info.AltStepCount,
            });
        }

        public void Initialize(IAxeEditorHostHandler hostHandler, bool isVstMode, string hostName, string appVersionName, bool is64bit)
        {
            root.Initialize(new AxeEditorHostHandlerAdapter(hostHandler), parameterInfos.ToArray(), isVstMode, hostName, appVersionName, is64bit);
        }

        public void Terminate() => root.Terminate();

        public void GetDesiredEditorSize(out int w, out int h) => root.GetDesiredEditorSize(out w, out h);

        public void OnEditorSizeChangedByHost(int width, int height) => root.OnEditorSizeChangedByHost(width, height);

        public void OpenEditor(nint hwndPtr) => root.OpenEditor(hwndPtr);

        public void CloseEditor() => root.CloseEditor();

        public System.Windows.Controls.UserControl GetRootPane() => root.GetRootPane();

        public double GetParameter(int paramId) => root.GetParameter(paramId);

        public void SetParameter(int paramId, double value) => root.SetParameter(paramId, value);

        public void StartSession() => root.StartSession();

        public void EndSession() => root.EndSession();

        public int GetStateDataSize()
        {
            stateData = root.GetStateData();
            return stateData.Length;
        }

        public void GetStateData(nint dataBuffer, int numBytes)
        {
            var bytes = stateData ?? root.GetStateData();
            Marshal.Copy(bytes, 0, dataBuffer, Math.Min(numBytes, bytes.Length));
            stateData = null;
        }

        public void SetStateData(nint dataBuffer, int numBytes)
        {
            var bytes = new byte[numBytes];
            Marshal.Copy(dataBuffer, bytes, 0, numBytes);
            root.SetStateData(bytes);
        }
    }

    /// <summary>
    /// The host's COM handler seen as the managed one; array data is filled through the address of
    /// the pinned buffer.
    /// </summary>
    internal class AxeEditorHostHandlerAdapter : IAxmEditorHostHandler
    {
        readonly IAxeEditorHostHandler handler;

        public AxeEditorHostHandlerAdapter(IAxeEditorHostHandler handler)
        {
            this.handler = handler;
        }

        public void ParamEditBegin(int paramId) => handler.ParamEditBegin(paramId);

        public void ParamEditEnd(int paramId) => handler.ParamEditEnd(paramId);

        public void ParamEditPerform(int paramId, double value) => handler.ParamEditPerform(paramId, value);

        public void GetArrayDataValues(int id, float[] buffer, uint systemTick)
        {
            var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                handler.GetArrayDataValues(id, pin.AddrOfPinnedObject(), systemTick);
            }
            finally
            {
                pin.Free();
            }
        }

        public ulong GetAudioTaskElapsedClock() => handler.GetAudioTaskElapsedClock();

        public void RequestResizeView() => handler.RequestResizeView();

        public void SendPlayingNote(int noteNumber, bool state, double velocity) => handler.SendPlayingNote(noteNumber, state, velocity);
    }

    /// <summary>
    /// Makes an object of this assembly by its full class name for the native host.
    /// </summary>
    [ComVisible(true)]
    public class ManagedComObjectCreator : IAxeManagedComObjectCreator
    {
        public object CreateManagedComObject(string className)
        {
            var type = typeof(ManagedComObjectCreator).Assembly.GetType(className);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
