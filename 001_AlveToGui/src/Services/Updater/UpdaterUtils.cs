/*
 * Talks to the update server over HTTP through one endpoint. CheckUpdates asks with a HEAD request
 * whether a newer version exists. DownloadUpdate fetches the archive with GET, streaming it to a
 * file while reporting progress and the server's version. Both use the web proxy from settings and
 * a ten second timeout.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Gui.Services.Updater
{
    class UpdaterUtils
    {
        // The setting ALVETO_UPDATE_SERVER (e.g. http://127.0.0.1:8080) points the check and the download at
        // another server, such as the stand-in in stubs/ReleaseServer
        static string _checkEndpoint = Environment.GetEnvironmentVariable("ALVETO_UPDATE_SERVER") is string server
            ? server.TrimEnd('/') + "/v1/updates/archive"
            : Utils.getOSInfo().StartsWith("Windows 7")
            ? "http://api.updates.example/v1/updates/archive"
            : "https://api.updates.example/v1/updates/archive";

        public static async Task<UpdaterProductResult> CheckUpdates(string currentVersion, string product, string channel, CancellationToken cancellationToken)
        {
            using var httpClientHandler = new HttpClientHandler()
            {
                Proxy = App.Current.SettingsService.GetWebProxy()
            };
            using var httpClient = new HttpClient(httpClientHandler) { Timeout = TimeSpan.FromMilliseconds(10000) };
            using var request = new HttpRequestMessage(HttpMethod.Head, _checkEndpoint + $"?currentVersion={currentVersion}&channel={channel}&product={product}");
            using var response = await httpClient.SendAsync(request, cancellationToken);
            // Any non-success status throws. A 204 No Content means the current version is up to
            // date, and any other success reads the newer version from the X-Actual-Version
            // header.
            response.EnsureSuccessStatusCode();

            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                return null;

            return new UpdaterProductResult(product, response.Headers.GetValues("X-Actual-Version")?.FirstOrDefault());
        }

        public static async Task<bool> DownloadUpdate(string currentVersion, string product, string channel, string targetPath, UpdaterService.ProgressCallback progressCallback, UpdaterService.VersionCallback versionCallback, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Cancelling while the download runs deletes the partial file at targetPath, so a
            // cancelled download leaves no half archive behind; errors from that delete are
            // ignored.
            using (var deleteFileRegistration = cancellationToken.Register(() =>
            {
                try
                {
                    System.IO.File.Delete(targetPath);
                }
                catch (Exception) { }
            }))
            {
                using var httpClientHandler = new HttpClientHandler()
                {
                    Proxy = App.Current.SettingsService.GetWebProxy()
                };
                using var httpClient = new HttpClient(httpClientHandler) { Timeout = TimeSpan.FromMilliseconds(10000) };
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                // instead of buffered whole.
                using var response = await httpClient.GetAsync(_checkEndpoint + $"?currentVersion={currentVersion}&channel={channel}&product={product}", HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                // An error answer may come without the version header
                if (response.Headers.TryGetValues("X-Actual-Version", out var actualVersions))
                    versionCallback?.Invoke(actualVersions.FirstOrDefault());

                // A non-success status returns false, which UpdaterProduct turns into
                // DownloadError.
                if (!response.IsSuccessStatusCode)
                    return false;

                using var responseData = await response.Content.ReadAsStreamAsync();
                // Shared for delete, so a cancel can remove the partial file while it is open
                using var fileStream = new System.IO.FileStream(targetPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Delete);
                byte[] buffer = new byte[1500];

                int totalRead = 0;
                // Progress is reported after every read, including the final zero-byte read, so
                // the last call carries the full total. For example, a 3000-byte body read as 1500
                // and 1500 reports 1500, 3000, 3000. Without a Content-Length the expected size is
                // -1.
                while (true)
                {
                    int readed = await responseData.ReadAsync(buffer, 0, buffer.Length);
                    totalRead += readed;
                    progressCallback?.Invoke(totalRead, response.Content.Headers.ContentLength ?? -1);
                    if (readed == 0)
                        break;
                    await fileStream.WriteAsync(buffer, 0, readed, cancellationToken);
                }
                return true;
            }
        }
    }
}
