/*
 * Opens the settings window as a modal dialog, blocking until it closes.
 */
using AlveTo.Gui.Windows;


namespace AlveTo.Gui.Commands {
    class OpenSettingsCommand : CommandBase {
        public override void Execute(object parameter) {
            new SettingsWindow().ShowDialog();
        }
    }
}
