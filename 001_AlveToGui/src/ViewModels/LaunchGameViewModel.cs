using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Models.Settings;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Lists the enabled, non-custom versions that can be launched, and rebuilds the list whenever
    /// settings change.
    /// </summary>
    internal class LaunchGameViewModel : ReactiveObject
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

            // Run once here so the list is filled before any settings message arrives.
            OnUpdatedSettings();
        }

        private void OnUpdatedSettings()
        {
            var settings = App.Current.SettingsService;
            var launcher = App.Current.GameLauncherService;

            // An empty default version turns launching off, and the list then stays empty after
            // the Clear below.
            CanLaunch = settings.GameLauncherConfiguration.DefaultVersion.Length > 0;
            AvailableLaunchVersions.Clear();

            if (CanLaunch)
            {
                foreach (var version in settings.GameLauncherConfiguration.VersionsConfig)
                {
                    // Each configured version key must be in the launcher's Versions, because the
                    // indexer is used without a check.
                    if (version.Value.IsEnabled && !launcher.Versions[version.Key].Custom)
                    {
                        AvailableLaunchVersions.Add(new LaunchGameItemViewModel(this.LaunchGameCommand, version.Key));
                    }
                }
            }
        }
    }
}
