/*
 * Lets the user pick a game executable in a file dialog and, on OK, stores the chosen path in the
 * version configuration view model given to the constructor.
 */
using System.Windows.Forms;

using AlveTo.Gui.ViewModels;

namespace AlveTo.Gui.Commands {
    class SelectWarcraftFileCommand : CommandBase {
        GameVersionConfigurationViewModel _gameVersionConfiguration;

        public SelectWarcraftFileCommand(GameVersionConfigurationViewModel gameVersionConfiguration) {
            _gameVersionConfiguration = gameVersionConfiguration;
        }

        public override void Execute(object parameter) {
            var executable = parameter.ToString();
            using(OpenFileDialog openFileDialog = new OpenFileDialog()) {
                // The parameter's text is the filter pattern, so the dialog lists only files whose
                // name matches it exactly, or by wildcard if it contains any.
                openFileDialog.Filter = $"Warcraft III Executable|{executable}";
                openFileDialog.RestoreDirectory = true;
                if(openFileDialog.ShowDialog() == DialogResult.OK) {
                    _gameVersionConfiguration.Path = openFileDialog.FileName;
                }
            }
        }
    }
}
