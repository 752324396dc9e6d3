/*
 * Restarts the application's connector when executed; the parameter is ignored.
 */
namespace AlveTo.Gui.Commands {
    class ReloadConnectorCommand : CommandBase {
        public override void Execute(object parameter) {
            App.Current.RestartConnector();
        }
    }
}
