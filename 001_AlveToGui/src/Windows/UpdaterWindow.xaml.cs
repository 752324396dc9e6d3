using System;
using AlveTo.Gui.ViewModels;
using Window = HandyControl.Controls.Window;

namespace AlveTo.Gui.Windows
{
    /// <summary>
    /// Nothing sets its DataContext from outside, so the window creates its own view model and
    /// disposes it when it closes.
    /// </summary>
    public partial class UpdaterWindow : Window
    {
        public UpdaterWindow()
        {
            InitializeComponent();
            DataContext = new UpdaterWindowViewModel();
        }

        private void UpdaterWindow_OnClosed(object sender, EventArgs e)
        {
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
