/*
 * Code-behind for the launch game view; its constructor only loads the XAML-defined content.
 */
using AlveTo.Gui.Commands;


using System.Windows.Controls;

namespace AlveTo.Gui.Controls {
    /// <summary>
    /// Interaction logic for LaunchGameControl.xaml
    /// </summary>
    public partial class LaunchGameControl : UserControl {
        public LaunchGameControl() {
            this.InitializeComponent();
        }
    }
}
