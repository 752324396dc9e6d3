/*
 * Asks the user for a game address in a modal dialog and, when it is confirmed, hands it to the
 * connector service as a Uri. A duplicate game is ignored silently, while any other failure is
 * logged and shown in an error box.
 */
using System;

using NLog;

using AlveTo.Gui.Windows;
using AlveTo.Connector.Exceprions;

using HandyControl.Controls;
using AlveTo.Gui.Properties.Langs;

namespace AlveTo.Gui.Commands {
    class AddGameByUrlCommand : CommandBase {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public override void Execute(object parameter) {
            var modal = new GameUrlModalWindow();
            if(modal.ShowDialog() == true) {
                try {
                    // A malformed or relative address makes the Uri constructor throw, which lands
                    // in the general catch below.
                    App.Current.ConnectorService.AddGameByUrl(new Uri(modal.Url));
                }
                catch(GameDuplicateException) {
                }
                catch(Exception ex) {
                    log.Warn(ex, "Exception when adding a game");
                    MessageBox.Show(
                       messageBoxText: Lang.AddGameByUrlExceptionCaption,
                       caption: Lang.AddGameByUrlExceptionTitle,
                       button: System.Windows.MessageBoxButton.OK,
                       icon: System.Windows.MessageBoxImage.Error
                   );
                }
            }
        }
    }
}
