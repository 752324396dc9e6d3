/*
 * Removes a connector game by id; the parameter must be a boxed ulong, or the cast throws.
 */
namespace AlveTo.Gui.Commands {
    class RemoveConnectorGameCommand : CommandBase {
        public override void Execute(object parameter) {
            App.Current.ConnectorService.RemoveGame((ulong)parameter);
        }
    }
}
