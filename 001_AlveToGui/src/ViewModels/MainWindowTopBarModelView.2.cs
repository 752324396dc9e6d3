using AlveTo.Gui.Commands;
using AlveTo.Gui.Windows;
using System.Windows;
using System.Windows.Input;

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
            OpenSettingsCommand = new ();
            OpenUrlCommand = new ();
            AddGameByUrlCommand = new ();
            OpenAboutCommand = new();
            OpenLogWindowCommand = new ActionDelegateCommand(() => new LogWindow().Show());
        }
    }
}
