/*
 * Configures NLog for the app and keeps the most recent rendered log lines in memory for display.
 * UpdateLoggers rebuilds the "collection" target, and the "file" target when saving is enabled,
 * from the current settings. CollectionTarget writes each rendered line into the service's bounded
 * list under a lock and queues LogRecordReceived onto the UI dispatcher. MinLogLevel and the file
 * settings take effect only on the next UpdateLoggers call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Layouts;
using NLog.Targets;

namespace AlveTo.Gui.Services
{
    public class LoggerService
    {
        public sealed class CollectionTarget : TargetWithLayout
        {
            private LoggerService _loggerService;

            public CollectionTarget(LoggerService loggerService)
            {
                _loggerService = loggerService;
            }

            protected override void Write(LogEventInfo logEvent)
            {
                string logMessage = this.Layout.Render(logEvent);

                LoggerRecord record;
                // This list's lock serializes writers, so the size check and append stay
                // consistent across threads.
                lock(_loggerService._recentRecords)
                {
                    record = new LoggerRecord(logEvent.Level, logMessage);

                    // Drops a single oldest entry per write: with MaxRecords at 500, the 501st
                    // record evicts the first.
                    if (_loggerService._recentRecords.Count >= _loggerService.MaxRecords)
                        _loggerService._recentRecords.RemoveAt(0);

                    _loggerService._recentRecords.Add(record);

                    var app = App.Current;
                    // Before the application exists, the record is still kept but no event is
                    // raised.
                    if (app == null) return;

                    // Queued, not waited for: this runs under NLog's target lock and this list's
                    // lock, which a waiting UI thread may need.
                    app.Dispatcher.BeginInvoke(() =>
                    {
                        _loggerService.LogRecordReceived?.Invoke(_loggerService, new LogRecordReceivedEventArgs(record));
                    });
                }
            }
        }

        public event LogRecordReceivedEventHandler LogRecordReceived;
        public LogLevel MinLogLevel { get; set; } = LogLevel.Info;

        public string DefaultLogPath
        {
            get
            {
                return Path.Combine(App.Current.AppDataPath, "logs");
            }
        }

        public string LogPath
        {
            get
            {
                return App.Current.SettingsService.GeneralConfigurationModel.LogPath ?? DefaultLogPath;
            }
        }

        public int MaxRecords { get; set; }
        /// <summary>
        /// Exposes the same list instance that CollectionTarget locks and modifies, not a copy.
        /// </summary>
        public IReadOnlyCollection<LoggerRecord> RecentRecords => _recentRecords;
        private List<LoggerRecord> _recentRecords;

        public LoggerService()
        {
            MaxRecords = 500;
            _recentRecords = new List<LoggerRecord>();
        }

        public void UpdateLoggers()
        {
          
            if (LogManager.Configuration == null)
                LogManager.Configuration = new NLog.Config.LoggingConfiguration();

            // Removing both targets by name first means repeated calls replace them rather than
            // stacking duplicates.
            LogManager.Configuration.RemoveTarget("collection");
            LogManager.Configuration.RemoveTarget("file");

            var collectionTarget = new CollectionTarget(this);
            collectionTarget.Layout = "[${date:format=HH\\:mm\\:ss}] [${logger:shortName=true}] [${threadname:whenEmpty=${threadid}}] [${level:uppercase=true}] ${message} ${onexception:inner=\r\n${exception:format=tostring}}";

            LogManager.Configuration.AddTarget("collection", collectionTarget);
            LogManager.Configuration.AddRule(MinLogLevel, LogLevel.Fatal, collectionTarget, "*");

            if (App.Current.SettingsService.GeneralConfigurationModel.EnableSaveLogs)
            {
                var fileTarget = new FileTarget();
                fileTarget.Layout = "[${date:format=yyyy-MM-dd HH\\:mm\\:ss}] [${logger:shortName=true}] [${threadname:whenEmpty=${threadid}}] [${level:uppercase=true}] ${message} ${onexception:inner=\r\n${exception:format=tostring}}";
                fileTarget.MaxArchiveDays = (int)App.Current.SettingsService.GeneralConfigurationModel.LogMaxDays;
                // The date layout in the name makes NLog start a new file each day inside LogPath.
                fileTarget.FileName = Path.Combine(LogPath, "connector-${date:format=yyyyMMdd}.log");
                
                LogManager.Configuration.AddTarget("file", fileTarget);
                LogManager.Configuration.AddRule(MinLogLevel, LogLevel.Fatal, fileTarget, "*");
            }

            // Applies the new configuration to loggers that were already created.
            LogManager.ReconfigExistingLoggers();
        }
    }

    public class LogRecordReceivedEventArgs : EventArgs
    {
        public LoggerRecord LoggerRecord { get; }

        public LogRecordReceivedEventArgs(LoggerRecord loggerRecord)
        {
            this.LoggerRecord = loggerRecord;
        }
    }

    public class LoggerRecord
    {
        public LogLevel Level { get; }
        public string Message { get; }

        public LoggerRecord(LogLevel level, string message)
        {
            Level = level;
            Message = message;
        }
    }
}
