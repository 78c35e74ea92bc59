/*
 * Drives the color edit pane shown in the main window's modal area. It exposes the editor model's
 * color entries and tracks the selected entry. It offers copy, paste and hover previews that write
 * colors into that entry or into the editor model for a while. ConstructColorEntries must run
 * before any copy, paste or preview, because those all read SelectedEditEntry.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using System.Windows.Input;
    using System.Windows.Media;
    using AppGlobal;
    using Common.GuiBase;
    using Common.ModelBase;
    using Models;
    using Models.ColorEdit;

    /// <summary>
    /// MainWindowのmodalPane内に表示されるcolor-edit-pane関連viewmodel
    /// </summary>
    internal class CColorEditPaneViewModel : CustomBindableBase
    {
        public IForegroundPaneManager PaneManager { get; set; }

        public PBoolean PanelVisible => PaneManager.ColorEditPaneVisible;

        public ICommand ClosePanelCommand
            => GetCommand(PaneManager.HideColorEditPane);

        private ColorEditorModel editorModel => ColorEditorModel.Instance;

        public TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        //// exposed view source

        public ColorEditEntry[] AllEditEntries { get; private set; }

        //// editor pane selection state

        public ColorEditEntry SelectedEditEntry
        {
            get => GetProp<ColorEditEntry>();

            set => SetProp(value);
        }

        public PBoolean RgbVisible { get; } = new PBoolean(true);

        public PBoolean HsvVisible { get; } = new PBoolean(false);

        //// color preview modification

        public ICommand CopyCommand => GetCommand(Copy);

        public DelegateCommand PasteCommand
            => GetCommand(Paste, CanPaste) as DelegateCommand;

        private Color clipboardColor;
        private bool hasCipboardColor;
        private Color previewFallbackColor;

        private void Copy()
        {
            clipboardColor = SelectedEditEntry.MColor;
            hasCipboardColor = true;
            // Raising CanExecuteChanged here lets the paste command become enabled after the first
            // copy; until then CanPaste is false.
            PasteCommand.FireCanExecuteChanged();
        }

        private bool CanPaste() => hasCipboardColor;

        private void Paste()
        {
            // Updating the fallback as well means a later HidePastePreview keeps the pasted color
            // instead of restoring the color from before the preview.
            previewFallbackColor = clipboardColor;
            SelectedEditEntry.MColor = clipboardColor;
        }

        public void ShowPastePreview()
        {
            // Saves the current color so HidePastePreview can put it back; the two calls work as a
            // pair, show first.
            previewFallbackColor = SelectedEditEntry.MColor;
            SelectedEditEntry.MColor = clipboardColor;
        }

        public void HidePastePreview()
        {
            SelectedEditEntry.MColor = previewFallbackColor;
        }

        //// entry selection preview

        public void ShowEntrySlectionPreview(ColorEditEntry entry)
        {
            Color previewColor = CColorEditPaneViewModelHelper.GetEntrySlectionPreviewColor(entry.MColor);
            editorModel.SetEditEntryColor(entry, previewColor);
        }

        public void HideEntrySelectionPreview(ColorEditEntry entry)
        {
            // Reapplies the entry's own MColor, which ShowEntrySlectionPreview left unchanged, so
            // the preview color is replaced again.
            editorModel.SetEditEntryColor(entry, entry.MColor);
        }

        //// internal helpers

        public void ConstructColorEntries()
        {
            AllEditEntries = editorModel.EditEntries;
            Notify(nameof(AllEditEntries));
            // Selects the first entry, so the editor model must supply at least one entry or the
            // indexing throws.
            SelectedEditEntry = AllEditEntries[0];
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }
    }

    internal class CColorEditPaneViewModelHelper
    {
        /// <summary>
        /// Inverts each RGB channel and keeps alpha, except that a fully transparent color gets
        /// alpha 0x40 so the preview shows; for example A=0x00, R=0x10, G=0x80, B=0xFF gives
        /// A=0x40, R=0xEF, G=0x7F, B=0x00.
        /// </summary>
        public static Color GetEntrySlectionPreviewColor(Color color)
        {
            byte alpha = color.A;
            byte r = color.R;
            byte g = color.G;
            byte b = color.B;

            if (alpha == 0) { alpha = 0x40; }

            r = (byte)(0xFF - r);
            g = (byte)(0xFF - g);
            b = (byte)(0xFF - b);

            return Color.FromArgb(alpha, r, g, b);
        }
    }
}
