using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Lists launchable versions and rebuilds that list whenever settings are saved.
    /// </summary>
    internal class LaunchGameViewModel
        : ReactiveObject
    {
        public LaunchGameCommand LaunchGameCommand { get; }

        [Reactive]
        public bool CanLaunch { get; set; }

        public ObservableCollection<LaunchGameItemViewModel> AvailableLaunchVersions { get; }

        public LaunchGameViewModel()
        {
            LaunchGameCommand = new LaunchGameCommand();
            AvailableLaunchVersions = new ObservableCollection<LaunchGameItemViewModel>();
            App.Current.ApplicationMessenger.Register<SettingsUpdatedMessage>(this, (recipient, message) =>
            {
                OnUpdatedSettings();
            });
            OnUpdatedSettings();
        }

        private void OnUpdatedSettings()
        {
            SettingsService settingsService = App.Current.SettingsService;
            GameLauncherService gameLauncherService = App.Current.GameLauncherService;
            // An empty DefaultVersion disables launching and leaves the version list empty.
            CanLaunch = settingsService.GameLauncherConfiguration.DefaultVersion.Length > 0;
            AvailableLaunchVersions.Clear();
            if (CanLaunch)
            {
                foreach (var item in settingsService.GameLauncherConfiguration.VersionsConfig)
                {
                    // Custom versions are not listed.
                    if (item.Value.IsEnabled && !gameLauncherService.Versions[item.Key].Custom)
                    {
                        AvailableLaunchVersions.Add(new LaunchGameItemViewModel(LaunchGameCommand, item.Key));
                    }
                }
            }
        }
    }
}
