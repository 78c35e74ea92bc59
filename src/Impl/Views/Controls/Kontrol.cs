/*
 * Knob control with no logic of its own; setting DefaultStyleKey makes WPF take its look from a
 * theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views.Controls
{
    /// <summary>
    /// ノブ部品KW式
    /// </summary>
    public sealed class Kontrol : Control
    {
        public Kontrol() { DefaultStyleKey = typeof(Kontrol); }
    }

}
