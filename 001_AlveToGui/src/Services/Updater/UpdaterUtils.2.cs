using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Gui.Services.Updater
{
    class UpdaterUtils
	{
        private static string _checkEndpoint = "https://api.connector-updates.example/v1/updates/archive";

        public static Task<Tuple<string, string>> CheckUpdates(string currentVersion, string product, string channel, CancellationToken cancellationToken)
        {
            return new Task<Tuple<string, string>>(() =>
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(_checkEndpoint + "?currentVersion=" + currentVersion + "&channel=" + channel + "&product=" + product);
                webRequest.Method = "HEAD";
                webRequest.Timeout = 10000;
                cancellationToken.ThrowIfCancellationRequested();
                cancellationToken.Register(() =>
                {
                    webRequest.Abort();
                });
                using var response = (HttpWebResponse)webRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return new Tuple<string, string>(product, response.Headers.Get("X-Actual-Version"));
                }
                else
                {
                    return new Tuple<string, string>(product, null);
                }
            });
        }

        public static Task<bool> DownloadUpdate(string currentVersion, string product, string channel, string targetPath, UpdaterService.ProgressCallback progressCallback, UpdaterService.VersionCallback versionCallback, CancellationToken cancellationToken)
        {
            return new Task<bool>(() => {
                var webRequest = (HttpWebRequest)WebRequest.Create(_checkEndpoint + "?currentVersion=" + currentVersion + "&channel=" + channel + "&product=" + product);
                webRequest.Method = "GET";
                webRequest.Timeout = 10000;
                cancellationToken.ThrowIfCancellationRequested();
                cancellationToken.Register(() =>
                {
                    webRequest.Abort();
                    try
                    {
                        File.Delete(targetPath);
                    }
                    catch (Exception)
                    { }
                });
                try
                {
                    using var response = (HttpWebResponse)webRequest.GetResponse();
                    versionCallback?.Invoke(response.Headers.Get("X-Actual-Version"));
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using var data = webRequest.GetResponse().GetResponseStream();
                        // Shared for delete, so a cancel can remove the partial file while it is open
                        using (var fStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Delete))
                        {
                            byte[] buffer = new byte[1500];
                            int totalRead = 0;
                            while (true)
                            {
                                int len = data.Read(buffer, 0, buffer.Length);
                                totalRead += len;
                                progressCallback?.Invoke(totalRead, response.ContentLength);
                                if (len == 0) break;
                                fStream.Write(buffer, 0, len);
                            }
                        }
                        return true;
                    }
                    return false;
                }
                // The aborted request fails; the task ends as cancelled, not as an error
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(cancellationToken);
                }
            }, cancellationToken);
        }
    }
}
