/*
 * Shows log records in a rich text box. On load it copies the logger service's recent records
 * while holding a lock on them, then subscribes to new ones. On unload it unsubscribes and clears
 * the document. Each record becomes a coloured span, and the oldest span is dropped to cap the row
 * count.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using HandyControl.Controls;
using AlveTo.Gui.Services;
using Window = HandyControl.Controls.Window;

namespace AlveTo.Gui.Windows
{
    public partial class LogWindow : Window
    {
        /// <summary>
        /// The value is copied from the logger service at load and is zero until then.
        /// </summary>
        private int _maxRows;

        public LogWindow()
        {
            InitializeComponent();
        }

        private void LogsDocument_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (App.Current != null)
            {
                _maxRows = App.Current.LoggerService.MaxRecords;

                lock (App.Current.LoggerService.RecentRecords)
                {
                    foreach (var r in App.Current.LoggerService.RecentRecords)
                    {
                        AddNewLogRow(r);
                    }
                }

                // The subscription is made after the copy, so the recent records are not added
                // twice.
                App.Current.LoggerService.LogRecordReceived += LoggerService_LogRecordReceived;
            }
        }

        private void LogsDocument_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (App.Current != null)
            {
                App.Current.LoggerService.LogRecordReceived -= LoggerService_LogRecordReceived;
            }

            LogsDocument.Inlines.Clear();
        }

        private void LoggerService_LogRecordReceived(object sender, LogRecordReceivedEventArgs e)
        {
            AddNewLogRow(e.LoggerRecord);
        }

        private void AddNewLogRow(LoggerRecord loggerRecord)
        {
            // The oldest row is removed before the new one is added, so the document holds at most
            // _maxRows + 1 spans. For example, with a max of 3, four spans drop to three and then
            // grow back to four.
            if (LogsDocument.Inlines.Count > _maxRows)
            {
                LogsDocument.Inlines.Remove(LogsDocument.Inlines.FirstInline);
            }

            var logRow = new Span();
            var run = new Run(loggerRecord.Message);

            // Levels above Info (Warn, Error, Fatal) turn red, levels below it (Trace, Debug) turn
            // aqua, and Info keeps the default colour.
            if (loggerRecord.Level.Ordinal > NLog.LogLevel.Info.Ordinal)
            {
                logRow.Foreground = Brushes.Red;
            }
            else if (loggerRecord.Level.Ordinal < NLog.LogLevel.Info.Ordinal)
            {
                logRow.Foreground = Brushes.Aqua;
            }

            logRow.Inlines.Add(run);
            logRow.Inlines.Add(new LineBreak());
            LogsDocument.Inlines.Add(logRow);

            // Scrolls to the end only when the selection is empty, so a user's selection is not
            // disturbed.
            if (LogRichTextBox.Selection.Start.GetOffsetToPosition(LogRichTextBox.Selection.End) == 0)
            {
                LogRichTextBox.ScrollToEnd();
            }
        }
    }
}
