/*
 * Sets up NLog so the GUI, connector and game launcher loggers write into one daily file under
 * LogPath. InitializeLogger reads VerboseLogs from App.Current.SettingsService, so settings must
 * be loaded before it runs. It replaces the whole NLog configuration, so loggers outside the three
 * namespaces write nothing.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.IO;

namespace AlveTo.Gui.Services
{
    public class LoggerService
    {
        public string LogPath { get; }

        public LoggerService(string logPath)
        {
            if (logPath is null)
                throw new ArgumentNullException(nameof(logPath));

            LogPath = logPath;
        }

        public void InitializeLogger()
        {
            var config = new LoggingConfiguration();

            // The file name is fixed from today's date when the method runs, as
            // gui-<day>-<month>-<year>.log. Exceptions add their top five stack frames, and the
            // footer records the app version and the OS.
            var fileTarget = new FileTarget("gui")
            {
                FileName = Path.Combine(LogPath, $"gui-{DateTime.Today.ToString("dd-MM-yyyy")}.log"),
                Layout = "${date:format=dd-MM-yyyy HH\\:mm\\:ss.fff} [${level}] [${logger}][${threadname}] ${message} ${onexception:inner=${newline}${stacktrace:format=ToString,Raw:topFrames=5}}",
                Footer = '[' + App.VersionId + "] " + Environment.OSVersion.ToString() + '\n'
            };

            // Class loggers are named by their namespaces (AlveTo.Gui..., AlveTo.Connector..., AlveTo.GameLauncher...)
            config.AddRule(App.Current.SettingsService.GeneralConfigurationModel.VerboseLogs ? LogLevel.Trace : LogLevel.Debug, LogLevel.Fatal, fileTarget, "AlveTo.Gui.*");
            config.AddRule(App.Current.SettingsService.GeneralConfigurationModel.VerboseLogs ? LogLevel.Trace : LogLevel.Debug, LogLevel.Fatal, fileTarget, "AlveTo.Connector.*");
            config.AddRule(App.Current.SettingsService.GeneralConfigurationModel.VerboseLogs ? LogLevel.Trace : LogLevel.Debug, LogLevel.Fatal, fileTarget, "AlveTo.GameLauncher.*");

            LogManager.Configuration = config;
        }

    }
}
