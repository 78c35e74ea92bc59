/*
 * The dialog that the editor shows over its own panes: a message with one button, a question with
 * two, or a text box. Each question completes when the view closes the dialog with a result.
 */
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using System;
using System.Threading.Tasks;

namespace ArcTraxEditor.Impl.ViewModels
{
    internal class AppForegroundDialogViewModel : CustomBindableBase, IAppDialogSupport
    {
        public enum UiType
        {
            SingleButton,
            DoubleButton,
            TextInput,
        }

        public event Action<UiType> DialogShown;

        public PBoolean PanelVisible { get; } = new PBoolean(false);

        public PBoolean SingleButtonVisible { get; } = new PBoolean(false);

        public PBoolean DoubleButtonVisible { get; } = new PBoolean(false);

        public PBoolean TextInputVisible { get; } = new PBoolean(false);

        public string Message
        {
            get => GetProp<string>();
            private set => SetProp(value);
        }

        public string InputText
        {
            get => GetProp<string>();
            set => SetProp(value);
        }

        public string PrimaryButtonText
        {
            get => GetProp<string>();
            private set => SetProp(value);
        }

        public string SecondaryButtonText
        {
            get => GetProp<string>();
            private set => SetProp(value);
        }

        public bool IsOpen => PanelVisible.Value;

        private TaskCompletionSource<bool> pendingResult;

        private TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        private Task<bool> Show(UiType uiType, string msg, string primaryKey, string secondaryKey)
        {
            pendingResult?.TrySetResult(false);
            Message = msg;
            PrimaryButtonText = TextDefs[primaryKey];
            SecondaryButtonText = TextDefs[secondaryKey];
            SingleButtonVisible.Value = uiType == UiType.SingleButton;
            DoubleButtonVisible.Value = uiType == UiType.DoubleButton;
            TextInputVisible.Value = uiType == UiType.TextInput;
            pendingResult = new TaskCompletionSource<bool>();
            var task = pendingResult.Task;
            PanelVisible.Value = true;
            DialogShown?.Invoke(uiType);
            return task;
        }

        public void CloseWithResult(bool result)
        {
            var pending = pendingResult;
            pendingResult = null;
            PanelVisible.Value = false;
            pending?.TrySetResult(result);
        }

        public void ShowMessage(string msg)
        {
            Show(UiType.SingleButton, msg, "DialogOk", "DialogCancel");
        }

        public Task<bool> AskUserOkCancel(string msg)
        {
            return Show(UiType.DoubleButton, msg, "DialogOk", "DialogCancel");
        }

        public Task<bool> AskUserYesNo(string msg)
        {
            return Show(UiType.DoubleButton, msg, "DialogYes", "DialogNo");
        }

        public async Task<string> GetInputText(string msg, string defaultText)
        {
            InputText = defaultText;
            var ok = await Show(UiType.TextInput, msg, "DialogOk", "DialogCancel");
            return ok ? InputText : null;
        }

        public bool HandleBackRequest()
        {
            if (!IsOpen)
            {
                return false;
            }
            CloseWithResult(false);
            return true;
        }
    }
}
