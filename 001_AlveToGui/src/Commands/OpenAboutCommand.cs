/*
 * Opens the About window without blocking, so execution returns at once.
 */
using AlveTo.Gui.Windows;


namespace AlveTo.Gui.Commands {
    class OpenAboutCommand : CommandBase {
        public override void Execute(object parameter) {
            new AboutWindow().Show();
        }
    }
}
