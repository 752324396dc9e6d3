// Stand-in for the release server the UjAPI launcher checks (its releases API): serves one release on 127.0.0.1:
//   HEAD /                                  -> 200 (the launcher's internet check)
//   GET  /repos/<owner>/<repo>/releases/latest -> {"tag_name","body","assets":[{"name","browser_download_url"}]}
//   GET  /download/UjAPI_Update.zip         -> the zip's bytes
// Run: mono ReleaseServer.exe <port> <version> <notes> <zip>, then point the launcher at it with UJAPI_RELEASE_SERVER=http://127.0.0.1:<port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ReleaseServer
{
    public static class Server
    {
        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args[2], args[3]);
            Console.WriteLine($"Serving release {args[1]} on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string version, string notes, string zipPath)
        {
            string root = $"http://127.0.0.1:{port}/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            string release = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "tag_name", "v" + version },
                { "body", notes },
                { "assets", new[] { new Dictionary<string, object> { { "name", "UjAPI_Update.zip" }, { "browser_download_url", root + "download/UjAPI_Update.zip" } } } },
            });
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    string path = context.Request.Url.AbsolutePath;
                    byte[] body = path.EndsWith("/releases/latest") ? Encoding.UTF8.GetBytes(release)
                        : path == "/download/UjAPI_Update.zip" ? File.ReadAllBytes(zipPath)
                        : path == "/" ? new byte[0] : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null && context.Request.HttpMethod != "HEAD")
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
