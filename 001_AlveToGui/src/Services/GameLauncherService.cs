/*
 * Wraps the game launcher for the GUI, relays launch-state changes to the app messenger, and keeps
 * the connector's list of enabled UDP versions in step with what is running. Because it derives
 * from DependencyObject, launcher callbacks are marshalled onto the thread that created the
 * service before any messaging or connector change happens.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.GameLauncher;
using AlveTo.GameLauncher.Models;
using AlveTo.Gui.Models.Messages;

namespace AlveTo.Gui.Services
{
    public class GameLauncherService : DependencyObject, IDisposable
    {
        /// <summary>
        /// Read from the launcher type's static AvailableVersions, so the value does not depend on
        /// this instance.
        /// </summary>
        public IReadOnlyDictionary<string, IVersion> Versions => GameLauncher.GameLauncher.AvailableVersions;
        public IVersion LaunchedVersion => _gameLauncher.LaunchedVersion;

        private GameLauncher.GameLauncher _gameLauncher = new GameLauncher.GameLauncher();
        
        public GameLauncherService()
        {
            _gameLauncher.LaunchedGameStateChanged += GameLauncher_LaunchedGameStateChanged;
        }

        private void GameLauncher_LaunchedGameStateChanged(IVersion version, LaunchState newState)
        {
            // Invoke blocks the launcher's calling thread until the UI-thread work has finished.
            Dispatcher.Invoke(() =>
            {
                // Only the Launch state carries the version; every other state sends null, meaning
                // nothing is launched.
                App.Current.ApplicationMessenger.Send(new GameLauncherLaunchStateMessage { CurrentLaunchedVersion = newState == LaunchState.Launch ? version : null });
                UpdateEnabledUdpVersions();
            });
        }

        /// <summary>
        /// Three cases: the broadcast-all setting with no game running sets null; a running game
        /// leaves only its own name (applied only once the connector is ready, otherwise the list
        /// is left unchanged); otherwise only custom versions are listed.
        /// </summary>
        public void UpdateEnabledUdpVersions()
        {
            if (App.Current.SettingsService.GeneralConfigurationModel.AlwaysBroadcastAllGames && LaunchedVersion == null)
            {
                App.Current.ConnectorService.Connector.EnabledUdpVersions = null;
                return;
            }

            if (LaunchedVersion != null)
            {
                if (App.Current.ConnectorService.IsReady)
                {
                    App.Current.ConnectorService.Connector.EnabledUdpVersions = new List<string>();
                    App.Current.ConnectorService.Connector.EnabledUdpVersions.Add(LaunchedVersion.Name);
                }

                return;
            }
            else
            {
                App.Current.ConnectorService.Connector.EnabledUdpVersions = new List<string>();
                foreach (var kv in Versions)
                {
                    if (kv.Value.Custom)
                        App.Current.ConnectorService.Connector.EnabledUdpVersions.Add(kv.Value.Name);
                }
            }
        }

        public System.Threading.Tasks.Task LaunchGame(IVersion version, WarcraftSettings settings)
        {
            return _gameLauncher.LaunchGame(version, settings);
        }

        public void Dispose() => _gameLauncher?.Dispose();
    }
}
