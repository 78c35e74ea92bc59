/*
 * Which drag directions a knob responds to: vertical, horizontal or both.
 */
using ArcTraxEditor.Common.ModelBase;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Controls
{
    internal enum KnobDragOrientation
    {
        Vertical,
        Horizontal,
        Both,
    }
}
