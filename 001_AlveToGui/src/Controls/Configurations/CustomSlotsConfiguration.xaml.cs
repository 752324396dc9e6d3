/*
 * Code-behind for the custom slots configuration view; it only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlveTo.Gui.Controls.Configurations {
    /// <summary>
    /// Interaction logic for CustomSlotsConfiguration.xaml
    /// </summary>
    public partial class CustomSlotsConfiguration : UserControl {
        public CustomSlotsConfiguration() {
            InitializeComponent();
        }
    }
}
