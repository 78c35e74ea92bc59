/*
 * Supplies five empty selection texts with the third one, index 2, selected, for an octave
 * selection view.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using Common;
    using Common.Base;

    internal class ScreenKeyboardOctaveSelectionViewModelStub
    {
        public string[] SelectionSourceTexts { get; } = ArrayUtils.InitArray<string>(5, () => "");

        public int SelectionIndexValue { get; } = 2;
    }
}
