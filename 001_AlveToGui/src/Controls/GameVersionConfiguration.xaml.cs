/*
 * Code-behind for the game version configuration view; it only loads the XAML-defined content and
 * leaves behavior to bindings.
 */
using System.Windows.Controls;

using AlveTo.Gui.ViewModels;
using AlveTo.GameLauncher;

namespace AlveTo.Gui.Controls {
    /// <summary>
    /// Interaction logic for GameVersionConfiguration.xaml
    /// </summary>
    public partial class GameVersionConfiguration : UserControl {
        public GameVersionConfiguration() {
            InitializeComponent();
        }
    }
}
