/*
 * Registers two attached properties that any DependencyObject can carry: an integer SortOrder that
 * defaults to 0 and a boolean IsOptOuted that defaults to false. Each property has a static Get
 * and Set pair, which is the form XAML needs to use attached property syntax.
 */
using System.Windows;
using System.Windows.Markup;

namespace ArcTraxEditor.Impl.AppGlobal
{
    public sealed class ResourceMarker
    {
        /// <summary>
        /// Objects that never set SortOrder read back 0, so all unmarked objects share the same
        /// order value.
        /// </summary>
        public static readonly DependencyProperty SortOrderProperty
            = DependencyProperty.RegisterAttached("SortOrder", typeof(int), typeof(ResourceMarker), new PropertyMetadata(0));

        public static int GetSortOrder(DependencyObject obj)
        {
            return (int)obj.GetValue(SortOrderProperty);
        }
        public static void SetSortOrder(DependencyObject obj, int value)
        {
            obj.SetValue(SortOrderProperty, value);
        }

        public static readonly DependencyProperty IsOptOutedProperty
            = DependencyProperty.RegisterAttached("IsOptOuted", typeof(bool), typeof(ResourceMarker), new PropertyMetadata(false));

        public static bool GetIsOptOuted(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOptOutedProperty);
        }
        public static void SetIsOptOuted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOptOutedProperty, value);
        }
    }
}
