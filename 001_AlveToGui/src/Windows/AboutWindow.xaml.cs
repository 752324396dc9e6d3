/*
 * Code-behind for an about dialog whose OK button only closes the window.
 */
using System.Windows;
using HandyControl.Controls;
using Window = HandyControl.Controls.Window;

namespace AlveTo.Gui.Windows
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
