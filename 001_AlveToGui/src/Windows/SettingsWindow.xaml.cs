using System;
using System.Windows;
using HandyControl.Controls;
using AlveTo.Gui.ViewModels;
using MessageBox = HandyControl.Controls.MessageBox;
using Window = HandyControl.Controls.Window;

namespace AlveTo.Gui.Windows
{
    /// <summary>
    /// Логика взаимодействия для SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void AcceptButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplySettings();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closes only if applying succeeded; on a validation error the window stays open.
        /// </summary>
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (ApplySettings())
            {
                Close();
            }
        }

        /// <summary>
        /// A validation failure the view model has shown, or any exception from it (shown here),
        /// returns false. Without a SettingsWindowViewModel context this still returns true.
        /// </summary>
        private bool ApplySettings()
        {
            try
            {
                return (DataContext as SettingsWindowViewModel)?.ApplySettings() ?? true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    this,
                    exception.ToString(),
                    "Ошибка валидации",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand,
                    MessageBoxResult.None);
            }

            return false;
        }

        private void SettingsWindow_OnClosed(object sender, EventArgs e)
        {
            // The tab pages are released together with the window.
            SettingsTabControl.Items.Clear();
        }
    }
}
