using AlveTo.Gui.Models;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Gui.Services.Updater
{
    public abstract class UpdaterProduct : ReactiveUI.ReactiveObject, IDisposable
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private UpdaterService _updater;

        private CancellationTokenSource _abortDownloadTokenSource;

		protected UpdaterProduct(UpdaterService updater)
        {
            _updater = updater;
            TempPath = Path.Combine(updater.TempPath, ProductId);
        }

        public abstract string ProductId { get; }

        [Reactive]
        public UpdaterProductState State { get; set; }

        [Reactive]
        public string ActualVersion { get; set; }

        public abstract string CurrentVersion { get; }

        [Reactive]
        public int DownloadPercent { get; private set; }

        public string TempPath { get; }

        public abstract bool CanSeparate { get; }

        protected string UpdateArchivePath => Path.Combine(TempPath, "data.zip");

		public Task<bool> StartDownloadUpdate()
        {
            if (_abortDownloadTokenSource != null)
                throw new InvalidOperationException("Download now active");
            _abortDownloadTokenSource = new CancellationTokenSource();
            DownloadPercent = 0;
            Directory.CreateDirectory(TempPath);
            var taskDownload = UpdaterUtils.DownloadUpdate(CurrentVersion, ProductId, "main", UpdateArchivePath, 
                new UpdaterService.ProgressCallback((totalRead, expectingBytes) =>
                {
                    if (expectingBytes > 0)
                        DownloadPercent = (int)(totalRead * 100 / expectingBytes);
                }),
                new UpdaterService.VersionCallback((actualVerion) =>
                {
                    ActualVersion = actualVerion;
                }),
                _abortDownloadTokenSource.Token
            );
            State = UpdaterProductState.Downloading;
            taskDownload.ContinueWith(task =>
            {
                _abortDownloadTokenSource.Dispose();
                _abortDownloadTokenSource = null;
                if (taskDownload.IsCanceled)
                {
                    if (CurrentVersion == "0.0.0.0")
                        State = UpdaterProductState.None;
                    else
                        State = UpdaterProductState.Deprecated;
                }
                else if (!taskDownload.IsFaulted)
                {
                    State = UpdaterProductState.ReadyToInstall;
                }
                else
                {
                    log.Error(taskDownload.Exception, "Dowbload updates error");
                    State = UpdaterProductState.DownloadError;
                }
            });
            taskDownload.Start();
            return taskDownload;
        }

        public void CancelDownload()
        {
            if (_abortDownloadTokenSource == null)
                throw new InvalidOperationException("Download not active");
            _abortDownloadTokenSource.Cancel();
        }

		public Task<string> CheckProductUpdates(string channel)
        {
            Task<string> result = new Task<string>(() =>
            {
                var task = UpdaterUtils.CheckUpdates(CurrentVersion, ProductId, channel, CancellationToken.None);
                task.RunSynchronously();
                return task.Result.Item2;
            });
            result.ContinueWith(task =>
            {
                if (result.IsFaulted)
                {
                    log.Error(result.Exception, "Check updates error");
                    State = UpdaterProductState.CheckError;
                } else if (result.IsCompleted)
                {
                    if (result.Result == null)
                    {
                        State = UpdaterProductState.Actual;
                        ActualVersion = CurrentVersion;
                    }
                    else
                    {
                        State = UpdaterProductState.Deprecated;
                        ActualVersion = result.Result;
                    }
                }
            });
            result.Start();
            return result;
        }

        public abstract UpdaterBatBuilder GetUpdateBatPart();

        public abstract bool UninstallProduct();

        public void Dispose()
        {
            try
            {
                Directory.Delete(TempPath, true);
            }
            catch (Exception)
            { }
            _abortDownloadTokenSource?.Cancel();
            _abortDownloadTokenSource?.Dispose();
        }
    }
}
