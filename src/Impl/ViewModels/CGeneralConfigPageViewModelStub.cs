/*
 * Supplies a fixed banks location display text, "default location", as a bindable string.
 */
namespace ArcTraxEditor.Impl.ViewModels
{
    using Common.ModelBase;

    public sealed class CGeneralConfigPageViewModelStub
    {
        internal PString BanksLocationDisplayText { get; }
            = new PString("default location");
    }
}
