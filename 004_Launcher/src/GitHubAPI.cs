using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace Launcher
{
    public class GitHubAPI
    {
        // The setting UJAPI_RELEASE_SERVER points the release checks at another server (a local stand-in)
        private static string Server(string baseUrl) => Environment.GetEnvironmentVariable("UJAPI_RELEASE_SERVER") ?? baseUrl;

        public static bool CheckForInternetConnection(int timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Server("https://github.com"));
                request.Method = "HEAD";
                request.Timeout = timeout;
                using (request.GetResponse())
                    return true;
            }
            catch (WebException error)
            {
                // Any answer from the server means we are online
                return error.Response != null;
            }
        }

        // The newest release of a repository
        public class ReleaseData
        {
            public Version FileVersion { get; private set; }
            public string WhatsNew { get; private set; }
            public string DownloadUrl { get; private set; }

            public ReleaseData(string baseUrl, string owner, string repo)
            {
                string api = Server(baseUrl).Replace("://github.com", "://api.github.com");
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.UserAgent] = "UjAPILauncher";
                    var release = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(client.DownloadString($"{api}/repos/{owner}/{repo}/releases/latest"));
                    Version version = new Version(Regex.Match((string)release["tag_name"], @"\d+(\.\d+){1,3}").Value);
                    FileVersion = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
                    WhatsNew = release["body"] as string ?? "";
                    DownloadUrl = ((IEnumerable)release["assets"]).Cast<Dictionary<string, object>>()
                        .Select(asset => (string)asset["browser_download_url"]).FirstOrDefault(url => url.EndsWith(".zip"));
                }
            }
        }
    }
}
