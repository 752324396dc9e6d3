/*
 * Opens the parameter's text through the shell's default handler, such as a browser for a web
 * address; a null parameter disables the command.
 */
using System.Diagnostics;

namespace AlveTo.Gui.Commands {
    class OpenUrlCommand : CommandBase {
        public override bool CanExecute(object parameter) {
            return parameter != null;
        }

        public override void Execute(object parameter) {
            Process.Start(new ProcessStartInfo(parameter.ToString()) { UseShellExecute = true });
        }
    }
}
