/*
 * Code-behind for the main window. Its only behaviour opens the custom slots debugger on a Ctrl+D
 * double-click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using HandyControl.Controls;
using AlveTo.Connector.Features;
using AlveTo.Gui.ViewModels.CustomSlots;
using AlveTo.Gui.Windows;
using Window = HandyControl.Controls.Window;

namespace AlveTo.Gui
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void MainWindow_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The debugger opens only while left Ctrl and D are held and at least one connection
            // exists.
            if (Keyboard.IsKeyDown(Key.D) && Keyboard.IsKeyDown(Key.LeftCtrl) && App.Current.ConnectorService.Connections.Length > 0)
            {
                var connection = App.Current.ConnectorService.Connections[0];
                CustomSlotData customSlotData = null;
                // Uses the first enabled CustomSlotData feature of the first connection. If there
                // is none, nothing opens.
                foreach (var feature in connection.EnabledFeatures)
                {
                    if (feature is CustomSlotData data)
                    {
                        customSlotData = data;
                        break;
                    }
                }

                if (customSlotData != null)
                {
                    var window = new CustomSlotsDebuggerWindow();
                    window.DataContext = new DebuggerViewModel(customSlotData);
                    // Each double-click opens a new window with its own view model, which is
                    // disposed on close if it implements IDisposable.
                    window.Closed += (_, __) =>
                    {
                        (window.DataContext as IDisposable)?.Dispose();
                    };
                    window.Show();
                }
            }
        }
    }
}
