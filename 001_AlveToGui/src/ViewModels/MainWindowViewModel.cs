using System.Reactive.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Services;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Main-window state for update checks; ConsensusUpdaterState mirrors the updater service's
    /// ConsensusState.
    /// </summary>
    public class MainWindowViewModel : ReactiveObject
    {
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
            this.CheckApplicationUpdatesCommand = new ActionDelegateCommand(CheckApplicationUpdates);

            // WhenValueChanged sends the current state first, so the property has a value before
            // any change.
            App.Current.UpdaterService.WhenValueChanged(m => m.ConsensusState)
                .ToPropertyEx(this, x => x.ConsensusUpdaterState);

            this.OpenUpdaterCommand = new OpenUpdaterCommand();
        }

        public void CheckApplicationUpdates()
        {
            // Both flags are cleared first, so a warning from an earlier check is not shown during
            // this one.
            UpdateWarning = false;
            UpdateError = false;

            // With no App or updater, nothing is checked, but the flags are still cleared.
            App.Current?.UpdaterService?.CheckUpdates();
        }
    }
}
