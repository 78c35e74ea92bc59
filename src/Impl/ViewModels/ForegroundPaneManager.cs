/*
 * Shows one foreground pane at a time over the parameter editor. While any of them shows, the
 * guard panes are on, and a touch on a guard closes them all.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using System.Linq;

namespace ArcTraxEditor.Impl.ViewModels
{
    /// <summary>
    /// Only the three pane flags in ForegroundPanes drive the guards; the write-mode flag is set by
    /// the bank pane's Show methods, and the guard and color body flags are set only by
    /// UpdateGuards.
    /// </summary>
    internal class ForegroundPaneManager : IForegroundPaneManager
    {
        public PBoolean ProgramBankPaneVisible { get; } = new PBoolean(false);
        public PBoolean ConfigPaneVisible { get; } = new PBoolean(false);
        public PBoolean ColorEditPaneVisible { get; } = new PBoolean(false);
        public PBoolean ColorEditPaneBodyVisible { get; } = new PBoolean(false);

        public PBoolean ProgramBankPaneWriteMode { get; } = new PBoolean(false);

        public PBoolean GuardPaneVisible { get; } = new PBoolean(false);
        public PBoolean KeyboardGuardPaneVisible { get; } = new PBoolean(false);

        /// <summary>
        /// Built anew on each read, but it always holds the same three get-only instances, so the
        /// handlers that Connect adds are the ones that Disconnect removes.
        /// </summary>
        private PBoolean[] ForegroundPanes => new[] { ProgramBankPaneVisible, ConfigPaneVisible, ColorEditPaneVisible };

        private void ShowOnly(PBoolean pane)
        {
            // The target is skipped while clearing, so showing a pane that is already shown never
            // sets it false; a handler that runs between the clears and the final set can see no
            // pane shown, and the final set turns the guards back on.
            ForegroundPanes.Iter(p => { if (p != pane) p.Value = false; });
            pane.Value = true;
        }

        public void ShowProgramBankPaneWithRead()
        {
            // Set before the pane shows, so whatever reacts to the pane opening already sees the
            // right mode; hiding the pane leaves the mode as it was.
            ProgramBankPaneWriteMode.Value = false;
            ShowOnly(ProgramBankPaneVisible);
        }

        public void ShowProgramBankPaneWithWrite()
        {
            ProgramBankPaneWriteMode.Value = true;
            ShowOnly(ProgramBankPaneVisible);
        }

        public void HideProgramBankPane() { ProgramBankPaneVisible.Value = false; }

        public void ShowConfigPane() { ShowOnly(ConfigPaneVisible); }

        public void HideConfigPane() { ConfigPaneVisible.Value = false; }

        public void ShowColorEditPane() { ShowOnly(ColorEditPaneVisible); }

        public void HideColorEditPane() { ColorEditPaneVisible.Value = false; }

        public void ToggleColorEditPaneVisibility()
        {
            if (ColorEditPaneVisible.Value) HideColorEditPane(); else ShowColorEditPane();
        }

        public void CloseAllForegroundPanes()
        {
            ForegroundPanes.Iter(p => p.Value = false);
        }

        private void UpdateGuards()
        {
            // This runs only after Connect; until then, showing a pane leaves both guards and the
            // color body flag false.
            bool anyShown = ForegroundPanes.Any(p => p.Value);
            GuardPaneVisible.Value = anyShown;
            KeyboardGuardPaneVisible.Value = anyShown;
            ColorEditPaneBodyVisible.Value = ColorEditPaneVisible.Value;
        }

        public void Connect()
        {
            ForegroundPanes.Iter(p => p.ValueChanged += UpdateGuards);
        }

        public void Disconnect()
        {
            ForegroundPanes.Iter(p => p.ValueChanged -= UpdateGuards);
        }
    }
}
