/*
 * Code-behind for the preset setup view, whose handler copies a text box's text into the bound
 * preset's preview text.
 */
using System.Windows;
using System.Windows.Controls;

using AlveTo.Gui.ViewModels.CustomSlots;

namespace AlveTo.Gui.Controls {
    /// <summary>
    /// Interaction logic for CustomSlotPresetSetup.xaml
    /// </summary>
    public partial class CustomSlotPresetSetup : UserControl {
        public CustomSlotPresetSetup() {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the sender is a TextBox whose DataContext is a PresetSetupViewModel,
        /// so any text box in the template can use it.
        /// </summary>
        private void UpdatePreview(object sender, RoutedEventArgs e) {
            if(sender is TextBox textBox) {
                if(textBox.DataContext is PresetSetupViewModel preset) {
                    preset.PreviewText = textBox.Text;
                }
            }
        }
    }
}
