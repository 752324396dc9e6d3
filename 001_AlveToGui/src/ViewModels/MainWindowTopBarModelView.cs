using System.Windows.Input;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Windows;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Top-bar commands; each click on the log command opens a new log window instance.
    /// </summary>
    internal class MainWindowTopBarModelView
    {
        public OpenSettingsCommand OpenSettingsCommand { get; }

        public OpenUrlCommand OpenUrlCommand { get; }

        public AddGameByUrlCommand AddGameByUrlCommand { get; }

        public OpenAboutCommand OpenAboutCommand { get; }

        public ICommand OpenLogWindowCommand { get; }

        public MainWindowTopBarModelView()
        {
            OpenSettingsCommand = new OpenSettingsCommand();
            OpenUrlCommand = new OpenUrlCommand();
            AddGameByUrlCommand = new AddGameByUrlCommand();
            OpenAboutCommand = new OpenAboutCommand();

            // Each click makes a new log window, so repeated clicks open more than one.
            OpenLogWindowCommand = new ActionDelegateCommand(() => new LogWindow().Show());
        }
    }
}
