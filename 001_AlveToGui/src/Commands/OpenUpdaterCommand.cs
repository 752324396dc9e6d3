/*
 * Opens the updater window as a modal dialog, blocking until it closes.
 */
using AlveTo.Gui.Windows;


namespace AlveTo.Gui.Commands {
    class OpenUpdaterCommand : CommandBase {
        public override void Execute(object parameter) {
            new UpdaterWindow().ShowDialog();
        }
    }
}
