/*
 * LED indicator whose State drives the "On" and "Off" template visual states in the BasicStates
 * group, with optional click-to-toggle. The visual state is applied whenever State changes and
 * once more on Loaded, since a template must be in place for a state change to take. LedColorBrush
 * is only stored for the template to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ArcTraxEditor.Impl.Views.Controls
{
    /// <summary>
    /// LED表示コントロール
    /// </summary>
    [TemplateVisualState(Name = "Off", GroupName = "BasicStates")]
    [TemplateVisualState(Name = "On", GroupName = "BasicStates")]
    internal sealed class Led : Control
    {
        public Led()
        {
            DefaultStyleKey = typeof(Led);
            // State's change callback never fires for the default false, so without this Loaded
            // step the control would show no visual state until State first changes.
            Loaded += Led_Loaded;
        }
        private void Led_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// 発色ブラシ
        /// </summary>
        public Brush LedColorBrush { get => (Brush)GetValue(LedColorBrushProperty); set => SetValue(LedColorBrushProperty, value); }
        public static readonly DependencyProperty LedColorBrushProperty =
            DependencyProperty.Register("LedColorBrush", typeof(Brush), typeof(Led), new PropertyMetadata(null));

        /// <summary>
        /// 点灯状態
        /// </summary>
        public bool State { get => (bool)GetValue(StateProperty); set => SetValue(StateProperty, value); }
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(bool), typeof(Led), new PropertyMetadata(false, OnPrimaryPropertyChanged));
        /// <summary>
        /// A static callback shared by all instances; it passes the change on to the instance whose
        /// State changed.
        /// </summary>
        private static void OnPrimaryPropertyChanged(object o, DependencyPropertyChangedEventArgs e) { (o as Led).UpdateView(); }
        private void UpdateView()
        {
            // The false argument switches states at once without running transitions.
            if (State) { VisualStateManager.GoToState(this, "On", false); }
            else       { VisualStateManager.GoToState(this, "Off", false); }
        }

        /// <summary>
        /// クリックによるトグルを有効にする
        /// </summary>
        public bool TouchToggle { get => (bool)GetValue(TouchToggleProperty); set => SetValue(TouchToggleProperty, value); }
        public static readonly DependencyProperty TouchToggleProperty =
            DependencyProperty.Register("TouchToggle", typeof(bool), typeof(Led), new PropertyMetadata(false));

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Setting State here goes through the change callback, so the visual state follows; if
            // State is bound, only a TwoWay binding sends the toggled value back to its source.
            if (TouchToggle) { State = !State; }
        }
    }

}
