/*
 * Starts the WPF application. The constructor creates the services, the paths and the TLS setting.
 * OnStartup loads settings and applies language, loggers and theme, then takes one of three paths:
 * it hands the arguments to a copy that is already running, relaunches itself elevated, or starts
 * the main window and the remaining services. Arguments from the command line, from a second copy
 * through the instance manager and from the HTTP args service all go through ProcessArgs.
 * _applicationState lets addgame and launchgame act only once StartApplication has run, and it
 * limits updater disposal at exit to that case.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Themes;
using HandyControl.Tools;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Properties.Langs;
using AlveTo.Gui.Services;
using AlveTo.GameLauncher.Models;
using NLog;
// ReSharper disable StringLiteralTypo
#pragma warning disable CS4014

namespace AlveTo.Gui
{
    public partial class App : Application
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// OnStartup asks it whether another copy is running. StartApplication marks this copy as
        /// running and subscribes to SharedData, and App_OnExit marks it stopped.
        /// </summary>
        private readonly InstanceManager _instanceManager = new InstanceManager("CysalixTestLauncher");

        /// <summary>
        /// OnStartup begins with Start and switches to Exit when another copy is running or an
        /// elevated relaunch has been made.
        /// </summary>
        private enum ApplicationStartResult
        {
            Exit,
            Update,
            Start
        }

        /// <summary>
        /// The state is Starting until StartApplication has created the services. ProcessArgs and
        /// App_OnExit both check it.
        /// </summary>
        private enum ApplicationState
        {
            Starting,
            Started
        }

        /// <summary>
        /// The cast is null when the running Application is not an App, which is why LogWindow
        /// checks for null.
        /// </summary>
        public static new App Current => Application.Current as App;

        public string AppDataPath { get; }

        /// <summary>
        /// StartApplication deletes this folder on every full start.
        /// </summary>
        public string TempPath => Path.Combine(Path.GetTempPath(), "Cysalix Connector");

        public string ApplicationPath => Directory.GetParent(Assembly.GetEntryAssembly().Location).ToString();

        public WeakReferenceMessenger ApplicationMessenger { get; }

        public SyroNiaService ConnectorService { get; }

        public GameLauncherService GameLauncherService { get; private set; }

        public SettingsService SettingsService { get; }

        public CustomSlotsService CustomSlotsService { get; private set; }

        public LoggerService LoggerService { get; }

        public UpdaterService UpdaterService { get; }

        /// <summary>
        /// This path is set in the constructor under AppDataPath. OnStartup loads from it and
        /// UpdateSettings saves to it.
        /// </summary>
        private string _settingsPath;

        private ApplicationState _applicationState = ApplicationState.Starting;

        private HttpArgsService _httpArgsService;

        /// <summary>
        /// The update check made at start; a launchgame link waits for it.
        /// </summary>
        private Task _startUpdatesCheck = Task.CompletedTask;

        /// <summary>
        /// GameLauncherService and CustomSlotsService are created only in StartApplication, so they
        /// stay null in a copy that exits early.
        /// </summary>
        public App()
        {
            ConnectorService = new SyroNiaService();
            SettingsService = new SettingsService();
            ApplicationMessenger = new WeakReferenceMessenger();
            LoggerService = new LoggerService();
            UpdaterService = new UpdaterService();

            AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cysalix Connector");
            _settingsPath = Path.Combine(AppDataPath, "settings.json");

            // Limits the protocols that ServicePointManager offers for the process's later
            // connections to TLS 1.3 and TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls13 | SecurityProtocolType.Tls12;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var startResult = ApplicationStartResult.Start;

            // Settings load first because the language, logger, theme and ElevationRun choices
            // below all read them.
            SettingsService.LoadSettings(_settingsPath);
            UpdateLanguage();
            LoggerService.UpdateLoggers();

            ThemeManager.Current.ApplicationTheme = SettingsService.GeneralConfigurationModel.ApplicationTheme;

            // The state is still Starting here, so addgame and launchgame return false. They get a
            // second chance through StartApplication, or they are forwarded to the running copy.
            // For example, a launchgame link in the first copy returns false here and is handled
            // again once the state is Started.
            var argsConsumed = ProcessArgs(e.Args);

            if (_instanceManager.IsRunned())
            {
                if (!argsConsumed)
                {
                    // Forwards the arguments only when this pass did not consume them. Register
                    // and unregister were already answered from this copy.
                    _instanceManager.SendArgs(e.Args);
                }

                startResult = ApplicationStartResult.Exit;
            }
            else if (SettingsService.GeneralConfigurationModel.ElevationRun && !Utils.IsElevated)
            {
                // Settings ask for elevation and the process is not elevated, so it relaunches
                // this executable with the same arguments (passing true) and then exits.
                var processName = Process.GetCurrentProcess().MainModule.FileName;
                Utils.RunProcess(processName, e.Args, true);

                startResult = ApplicationStartResult.Exit;
            }

            if (startResult == ApplicationStartResult.Start)
            {
                StartApplication(e, !argsConsumed);
            }
            else
            {
                // No StartupUri is set on this path, so no window opens before Shutdown(0).
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                Shutdown(0);
            }
        }

        /// <summary>
        /// StartupUri is read after OnStartup returns, so the main window opens only on this path.
        /// </summary>
        private void StartApplication(StartupEventArgs e, bool processArgs)
        {
            StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);
            _instanceManager.SetRunned();
            _instanceManager.SharedData += _instanceManager_SharedData;
            GameLauncherService = new GameLauncherService();
            CustomSlotsService = new CustomSlotsService();

            ConnectorService.Initialize();
            // The task is stored and not awaited, so a launchgame link can continue after it
            // finishes.
            _startUpdatesCheck = UpdaterService.CheckUpdates();
            _httpArgsService = new HttpArgsService();
            // URLs received over HTTP are treated like command-line arguments.
            _httpArgsService.UrlReceived += url => ProcessArgs(new[] { url });

            // The state must be Started before the ProcessArgs call below, or addgame and
            // launchgame would be ignored again.
            _applicationState = ApplicationState.Started;

            try
            {
                // Clears leftover temp files. A missing folder or a locked file throws, and that
                // error is ignored.
                Directory.Delete(TempPath, true);
            }
            catch (Exception)
            {
                // ignored
            }

            if (processArgs)
            {
                ProcessArgs(e.Args);
            }
        }

        /// <summary>
        /// The null-conditional calls cover services that were never created in a copy that exited
        /// from OnStartup.
        /// </summary>
        private void App_OnExit(object sender, ExitEventArgs e)
        {
            _instanceManager.SetStopped();
            _httpArgsService?.Dispose();
            ConnectorService.Shutdown();
            GameLauncherService?.Dispose();
            // Disposing the products deletes their temp folders, which belong to the copy that
            // started: a copy that only forwarded its arguments leaves that copy's downloads.
            if (_applicationState == ApplicationState.Started)
            {
                UpdaterService.Dispose();
            }
        }

        public void RestartConnector()
        {
            ConnectorService.Shutdown();
            ConnectorService.Initialize();
        }

        private void _instanceManager_SharedData(InstanceManager.ShareType type, object data)
        {
            if (type == InstanceManager.ShareType.RunArgs)
            {
                ProcessArgs(data as string[]);
            }
            else if (type == InstanceManager.ShareType.RegistryStateResponse)
            {
                // Dispatcher.Invoke makes the Send run on the UI thread.
                Dispatcher.Invoke(() => ApplicationMessenger.Send(new RegisterStateMessage { Result = (bool)data }));
            }
        }

        public void UpdateSettings()
        {
            // Connector settings are pushed only while the connector reports it is ready.
            if (ConnectorService.IsReady)
            {
                ConnectorService.UpdateSettings(SettingsService.GetConnectorSettings());
            }

            LoggerService.UpdateLoggers();

            ThemeManager.Current.ApplicationTheme = SettingsService.GeneralConfigurationModel.ApplicationTheme;

            UpdateLanguage();

            ApplicationMessenger.Send(new SettingsUpdatedMessage());

            // Creates the data folder so that saving works on the very first run.
            Directory.CreateDirectory(AppDataPath);
            SettingsService.SaveSettings(_settingsPath);
        }

        public void UpdateLanguage()
        {
            // Any language other than English falls through to Russian.
            if (SettingsService.GeneralConfigurationModel.ApplicationLanguage == Models.ApplicationLanguage.English)
            {
                ConfigHelper.Instance.SetLang("en");
                LangProvider.Culture = new CultureInfo("en");
            }
            else
            {
                ConfigHelper.Instance.SetLang("ru");
                LangProvider.Culture = new CultureInfo("ru");
            }
        }

        /// <summary>
        /// Like the launcher's own task, the task returned is not started yet; on a product that is
        /// not Actual it faults once started, so callers see the error when they await. The UjApi
        /// part only has to be Actual for versions with ForcedUj.
        /// </summary>
        public Task LaunchGame(IVersion version)
        {
            if (UpdaterService.ConnectorProduct.State != UpdaterProductState.Actual)
            {
                return new Task(() => throw new DeprecatedProductException(UpdaterService.ConnectorProduct));
            }

            if (version.ForcedUj && UpdaterService.UjApiProduct.State != UpdaterProductState.Actual)
            {
                return new Task(() => throw new DeprecatedProductException(UpdaterService.UjApiProduct));
            }

            var launchSettings = SettingsService.GetLaunchSettings(version.Name);
            return GameLauncherService.LaunchGame(version, launchSettings);
        }

        /// <summary>
        /// Returns true when the arguments were consumed and should not be forwarded or processed
        /// again. Null gives false. An empty array activates the main window, if one exists, and
        /// gives true. Otherwise the host of the first argument picks the action.
        /// </summary>
        private bool ProcessArgs(string[] args)
        {
            if (args == null)
            {
                return false;
            }

            if (args.Length == 0)
            {
                Dispatcher.Invoke(() => MainWindow?.Activate());
                return true;
            }

            try
            {
                // Text that is not an absolute URI throws here. The catch below shows the error
                // and returns false.
                var uri = new Uri(args[0]);
                if (uri.Host.Equals("addgame"))
                {
                    if (_applicationState == ApplicationState.Started)
                    {
                        ConnectorService.AddGameByUrl(uri);
                        return true;
                    }
                }
                else if (uri.Host.Equals("launchgame"))
                {
                    if (_applicationState == ApplicationState.Started)
                    {
                        // The desktop shortcut's link: the same launch as the launch button, once
                        // the start's update check has set the products' state.
                        var version = System.Web.HttpUtility.ParseQueryString(uri.Query)["version"];
                        // The continuation runs off the UI thread, so the command is marshalled
                        // back through Dispatcher.Invoke.
                        _startUpdatesCheck.ContinueWith(_ => Dispatcher.Invoke(() => new LaunchGameCommand().Execute(version)));
                        return true;
                    }
                }
                else if (uri.Host.Equals("register"))
                {
                    // When the process is not elevated, the && short-circuits: registration is not
                    // attempted and false is sent.
                    _instanceManager.SendRegisterResponse(Utils.IsElevated && RegisterProtocolService.RegisterProtocol());
                    return true;
                }
                else if (uri.Host.Equals("unregister"))
                {
                    _instanceManager.SendRegisterResponse(Utils.IsElevated && RegisterProtocolService.UnregisterProtocol());
                    return true;
                }
                else if (uri.Host.Equals("trace"))
                {
                    // Trace does not return true, so the same arguments are still forwarded or
                    // processed again later.
                    LoggerService.MinLogLevel = LogLevel.Trace;
                    LoggerService.UpdateLoggers();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }

            return false;
        }

        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled = true below keeps the application running after the error is logged and
            // shown.
            log.Error(e.Exception, "Application unexcepted exception");

            HandyControl.Controls.MessageBox.Show(
                string.Format(Lang.ApplicationUnhandledExceptionCaption, e.Exception),
                Lang.ApplicationUnhandledExceptionTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Hand,
                MessageBoxResult.None);
            e.Handled = true;
        }
    }
}
