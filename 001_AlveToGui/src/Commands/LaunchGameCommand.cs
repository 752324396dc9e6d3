/*
 * Launches a game version, chosen by the command parameter or, when that is null, by the default
 * version in the launcher settings. CanExecute allows a launch only while nothing is running and
 * the chosen version is not custom. ExecuteAsync builds an unstarted launch task, attaches a
 * continuation that turns each known launcher exception into its own error box, then starts and
 * returns the task. The messenger registrations in the constructor keep bound controls in step
 * with the launch state and the settings.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using AlveTo.Gui.Properties.Langs;

using HandyControl.Controls;

using NLog;
using AlveTo.Gui.Models.Messages;
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.Gui.Exceptions;

using MessageBox = HandyControl.Controls.MessageBox;

namespace AlveTo.Gui.Commands {
    /// <summary>
    /// Command of launching the game
    /// </summary>
    class LaunchGameCommand : AsyncCommandBase {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public LaunchGameCommand() : base() {
            // Queries CanExecute again on each launch-state message, so the bound control follows
            // the launcher state, and on each settings update, which may set the default version.
            App.Current.ApplicationMessenger.Register<GameLauncherLaunchStateMessage>(this, (recipient, message) => {
                OnCanExecutedChanged();
            });
            App.Current.ApplicationMessenger.Register<SettingsUpdatedMessage>(this, (recipient, message) => {
                OnCanExecutedChanged();
            });
        }

        /// <summary>
        /// Any exception from the settings or version lookup, including a null version reaching
        /// version.Custom, is swallowed and becomes false, so the launch control is disabled
        /// instead of failing.
        /// </summary>
        public override bool CanExecute(object parameter) {
            var launcherConfiguration = App.Current.SettingsService.GameLauncherConfiguration;
            try {
                var version = parameter == null ? App.Current.GameLauncherService.Versions[launcherConfiguration.DefaultVersion] : App.Current.GameLauncherService.Versions[parameter.ToString()];
                // Example: with no running version and a non-custom version the result is the base
                // check's answer; a running version or Custom set to true gives false.
                return App.Current.GameLauncherService.LaunchedVersion == null && !version.Custom && base.CanExecute(parameter);
            }
            catch(Exception) {
            }
            return false;
        }

        /// <summary>
        /// The version is looked up again without a catch, so a failed lookup throws from this
        /// method before any task exists.
        /// </summary>
        public override Task ExecuteAsync(object parameter) {
            var launcherConfiguration = App.Current.SettingsService.GameLauncherConfiguration;
            // launchTask.Start() below needs LaunchGame to return a task that has not been
            // started; a started one makes Start throw InvalidOperationException.
            var launchTask = App.Current.LaunchGame((parameter == null) ? App.Current.GameLauncherService.Versions[launcherConfiguration.DefaultVersion] : App.Current.GameLauncherService.Versions[parameter.ToString()]);

            // The continuation is attached before Start so no completion is missed; it runs after
            // success too but acts only on faults, and because it is not returned, awaiting
            // callers don't wait for the error boxes.
            launchTask.ContinueWith(t => {
                if(t.IsFaulted) {
                    // Task.Exception wraps the faults in an AggregateException; its first inner
                    // exception is the one matched by type below.
                    Exception ex = launchTask.Exception?.InnerException;
                    // Warn about Custom Version Gameplay
                    if(ex is GameLauncher.Exceptions.CustomVersionStartException) {
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandCustomVersionStart,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                    // Warn about admin rights
                    else if(ex is GameLauncher.Exceptions.ElevationRequiredException) {
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandElevationRequired,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                    // Warn about already running game
                    else if(ex is GameLauncher.Exceptions.GameAlreadyStartedException) {
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandGameAlreadyStarted,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                    // Warn about game being already launched
                    else if(ex is GameLauncher.Exceptions.GameEventExistsException) {
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandGameEventExists,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                    // Warn about Version mismatch
                    else if(ex is GameLauncher.Exceptions.GameVersionMismatchException) {
                        // Only this branch, the deprecated-product branch and the fallback log the
                        // exception; the others only show a box.
                        log.Error(ex, "Version Mismatch Exception");
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandGameVersionMismatch,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                    else if(ex is DeprecatedProductException) {
                        log.Error(ex, "Deprecated Product Exception");
                        // This box asks Yes or No, and Yes opens the updater as a modal dialog.
                        if(MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandDeprecatedProduct,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.YesNo,
                            icon: MessageBoxImage.Error
                        ) == MessageBoxResult.Yes) {
                            // The continuation may run off the UI thread, so the window is created
                            // through the dispatcher; Invoke blocks until the dialog closes.
                            App.Current.Dispatcher.Invoke(() => {
                                new Windows.UpdaterWindow().ShowDialog();
                            });
                        }
                    }
                    else {
                        // Unexpected exception over here
                        log.Error(ex, "Unexpected exception during game launch");
                        MessageBox.Show(
                            messageBoxText: Lang.LaunchGameCommandUnexpectedException,
                            caption: Lang.LaunchGameCommandRunErrorTitle,
                            button: MessageBoxButton.OK,
                            icon: MessageBoxImage.Error
                        );
                    }
                }
            });
            launchTask.Start();
            // The returned task is the launch itself, so its fault still reaches whoever awaits
            // it, alongside the error box.
            return launchTask;
        }
    }
}
