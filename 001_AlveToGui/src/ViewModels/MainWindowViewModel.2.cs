using System.Windows;
using System.Windows.Input;
using DynamicData.Binding;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Main-window state for update checks; ConsensusUpdaterState mirrors the updater service's
    /// ConsensusState.
    /// </summary>
    public class MainWindowViewModel
        : ReactiveObject
    {
        private readonly UpdaterProductState consensusUpdaterState;

        public ICommand CheckApplicationUpdatesCommand { get; }

        public ICommand OpenUpdaterCommand { get; }

        [Reactive]
        public bool UpdateWarning { get; set; }

        [Reactive]
        public bool UpdateError { get; set; }

        [ObservableAsProperty]
        public UpdaterProductState ConsensusUpdaterState { get; }

        public MainWindowViewModel()
        {
            CheckApplicationUpdatesCommand = new ActionDelegateCommand(CheckApplicationUpdates);
            // ToPropertyEx keeps the read-only property in sync with each change the updater
            // service reports.
            App.Current.UpdaterService.WhenValueChanged(m => m.ConsensusState)
                .ToPropertyEx(this, x => x.ConsensusUpdaterState);
            OpenUpdaterCommand = new OpenUpdaterCommand();
        }

        public void CheckApplicationUpdates()
        {
            // Both flags are cleared before a new check so results from the previous check are not
            // shown.
            UpdateWarning = false;
            UpdateError = false;
            App.Current?.UpdaterService?.CheckUpdates();
        }
    }
}
