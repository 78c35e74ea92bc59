/*
 * Selects the General radio button each time the pane loads, so the pane opens with that section
 * chosen.
 */
using ArcTraxEditor.Impl.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ArcTraxEditor.Impl.Views
{
    public partial class SynthConfigurationPane : UserControl
    {
        public SynthConfigurationPane()
        {
            InitializeComponent();
            this.Loaded += SynthConfigurationPane_Loaded;
        }

        private void SynthConfigurationPane_Loaded(object sender, RoutedEventArgs e)
        {
            // Buttons in the Sections group uncheck each other, so General ends up as the only one
            // selected.
            btGeneral.IsChecked = true;
        }
    }
}
