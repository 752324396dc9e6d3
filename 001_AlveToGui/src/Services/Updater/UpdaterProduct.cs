/*
 * Base for an updatable component. It tracks the component's state, its installed and available
 * versions and its download progress as reactive properties for the UI, and downloads the update
 * archive to data.zip in a per-product temp folder. The usual order is CheckProductUpdates, then
 * StartDownloadUpdate, which sets ReadyToInstall on success, then the subclass's GetUpdateBat.
 * Dispose removes the temp folder and cancels a running download.
 */
using NLog;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Gui.Services.Updater
{
    public abstract partial class UpdaterProduct : ReactiveObject, IDisposable
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        UpdaterService _updater;
        CancellationTokenSource _abortDownloadTokenSource;

        [Reactive]
        public UpdaterProductState State { get; set; }

        [Reactive]
        public string ActualVersion { get; set; }

        [Reactive]
        public int DownloadPercent { get; private set; }

        public abstract string ProductId { get; }
        public abstract string CurrentVersion { get; }
        public abstract bool CanSeparate { get; }

        public string TempPath { get; }

        protected string UpdateArchivePath => System.IO.Path.Combine(TempPath, "data.zip");

        protected UpdaterProduct(UpdaterService updater)
        {
            _updater = updater;
            // ProductId is read here, during base construction, so subclasses must return it
            // without relying on their own constructors. For example, the connector's temp folder
            // is the updater's TempPath plus connector.
            TempPath = System.IO.Path.Combine(updater.TempPath, ProductId);
        }

        public Task<bool> StartDownloadUpdate()
        {
            // The token source doubles as the is-downloading flag. It is set here and cleared by
            // the continuation, so only one download runs at a time.
            if (_abortDownloadTokenSource != null)
                throw new InvalidOperationException("Download now active");

            _abortDownloadTokenSource = new CancellationTokenSource();
            this.DownloadPercent = 0;
            System.IO.Directory.CreateDirectory(this.TempPath);

            // Progress example: 750 of 1500 expected bytes gives (750/1500)*100 = 50 percent.
            var downloadTask = UpdaterUtils.DownloadUpdate(CurrentVersion, ProductId, "main", UpdateArchivePath, (long totalRead, long expectingBytes) =>
            {
                // Without a content length (-1) the percent is not known
                if (expectingBytes > 0)
                    this.DownloadPercent = (int)(((double)totalRead / expectingBytes) * 100);
            }, (string actualVersion) =>
            {
                this.ActualVersion = actualVersion;
            }, _abortDownloadTokenSource.Token);

            State = UpdaterProductState.Downloading;

            // Callers get the download task itself, not this continuation, so awaiting it can
            // finish before State changes. A cancel returns to None when nothing is installed and
            // otherwise to Deprecated, since the update is still available.
            downloadTask.ContinueWith((task) =>
            {
                _abortDownloadTokenSource.Dispose();
                _abortDownloadTokenSource = null;


                if (downloadTask.IsCanceled)
                {
                    if (CurrentVersion == "0.0.0.0")
                        this.State = UpdaterProductState.None;
                    else
                        this.State = UpdaterProductState.Deprecated;
                    return;
                }

                // A refused download (a status other than success) ends as false.
                if (downloadTask.IsFaulted || !downloadTask.Result)
                {
                    log.Error(downloadTask.Exception, "Dowbload updates error");
                    this.State = UpdaterProductState.DownloadError;
                    return;
                }

                this.State = UpdaterProductState.ReadyToInstall;
            });

            return downloadTask;
        }

        public void CancelDownload()
        {
            if (_abortDownloadTokenSource == null)
                throw new InvalidOperationException("Download not active");

            _abortDownloadTokenSource.Cancel();
        }

        public async Task<string> CheckProductUpdates(string channel)
        {
            UpdaterProductResult result;
            try
            {
                // A null result means the server reported no update, so the installed version is
                // the actual one. Failures set CheckError and are rethrown to the caller.
                result = await UpdaterUtils.CheckUpdates(CurrentVersion, ProductId, channel, CancellationToken.None);
                if (result == null)
                {
                    State = UpdaterProductState.Actual;
                    ActualVersion = CurrentVersion;
                }
                else
                {
                    State = UpdaterProductState.Deprecated;
                    ActualVersion = result.Version;
                }
                return ActualVersion;
            }

            catch (Exception err)
            {
                log.Error(err, "Check updates error");
                State = UpdaterProductState.CheckError;
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                // Deletion errors, for example when the folder was never created, are ignored so
                // Dispose always goes on to cancel a running download.
                System.IO.Directory.Delete(TempPath, true);
            }
            catch (Exception) { }

            if (_abortDownloadTokenSource != null)
            {
                _abortDownloadTokenSource.Cancel();
                _abortDownloadTokenSource.Dispose();
            }
        }

        public abstract UpdaterBatBuilder GetUpdateBat(string logFileName = null);
        public abstract UpdaterBatBuilder GetUninstallBat(string logFileName = null);
    }
}
