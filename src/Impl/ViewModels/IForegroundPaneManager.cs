/*
 * Controls the editor's foreground panes. Each pane's visibility is a PBoolean property, with show
 * and hide methods beside it. The program bank pane opens in read or write mode, reported through
 * ProgramBankPaneWriteMode, and CloseAllForegroundPanes hides every pane at once.
 */
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels
{
    internal interface IForegroundPaneManager
    {
        PBoolean ProgramBankPaneVisible { get; }
        PBoolean ConfigPaneVisible { get; }
        PBoolean ColorEditPaneVisible { get; }
        PBoolean ColorEditPaneBodyVisible { get; }

        PBoolean ProgramBankPaneWriteMode { get; }

        void ShowProgramBankPaneWithRead();
        void ShowProgramBankPaneWithWrite();
        void HideProgramBankPane();
        void ShowConfigPane();
        void HideConfigPane();
        void ShowColorEditPane();
        void HideColorEditPane();
        void ToggleColorEditPaneVisibility();

        PBoolean GuardPaneVisible { get; }
        PBoolean KeyboardGuardPaneVisible { get; }

        void CloseAllForegroundPanes();
    }
}
