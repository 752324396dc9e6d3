/*
 * Bundles a version string with its launch command for data binding; both are set once here and
 * never change.
 */
using AlveTo.Gui.Commands;

namespace AlveTo.Gui.ViewModels
{
    internal class LaunchGameItemViewModel
    {
        public LaunchGameCommand LaunchGameCommand { get; }

        public string Version { get; }

        /// <summary>
        /// Arguments are stored unchecked, so nulls pass straight through.
        /// </summary>
        public LaunchGameItemViewModel(LaunchGameCommand launchGameCommand, string version)
        {
            LaunchGameCommand = launchGameCommand;
            Version = version;
        }
    }
}
