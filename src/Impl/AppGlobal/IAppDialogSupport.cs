/*
 * Dialog service contract: a plain message, awaited OK/Cancel and Yes/No answers, text input with
 * a default, plus open-state and back-request handling.
 */
using System.Threading.Tasks;

namespace ArcTraxEditor.Impl.AppGlobal
{
    internal interface IAppDialogSupport
    {
        bool IsOpen { get; }
        void ShowMessage(string msg);
        Task<bool> AskUserOkCancel(string msg);
        Task<bool> AskUserYesNo(string msg);
        Task<string> GetInputText(string msg, string defaultText);
        bool HandleBackRequest();
    }
}
