// Stand-in for the release server the UjAPI launcher checks (its releases API): serves one release on 127.0.0.1:
//   HEAD /                                  -> 200 (the launcher's internet check)
//   GET  /repos/<owner>/<repo>/releases/latest -> {"tag_name","body","assets":[{"name","browser_download_url"}]}
//   GET  /download/UjAPI_Update.zip         -> the zip's bytes
// Run: mono ReleaseServer.exe <port> <version> <notes> <zip>, then point the launcher at it with UJAPI_RELEASE_SERVER=http://127.0.0.1:<port>
// It also stands in for the GUI's update server, serving a version and a zip for each product named at its start:
//   HEAD /v1/updates/archive?currentVersion=&channel=&product= -> 204 when currentVersion is the product's version,
//                                                               else 200 with X-Actual-Version
//   GET  /v1/updates/archive?...            -> the product's zip, with X-Actual-Version
//   a product it does not serve             -> 404
// Run: mono ReleaseServer.exe updates <port> <product> <version> <zip> [<product> <version> <zip> ...], then start the
// GUI with ALVETO_UPDATE_SERVER=http://127.0.0.1:<port>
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
            if (args[0] == "updates")
            {
                var products = new Dictionary<string, string[]>();
                for (int i = 2; i + 2 < args.Length; i += 3)
                    products[args[i]] = new[] { args[i + 1], args[i + 2] };
                StartUpdates(int.Parse(args[1]), products);
                Console.WriteLine($"Serving updates of {string.Join(", ", products.Keys)} on http://127.0.0.1:{args[1]}/v1/updates/archive");
            }
            else
            {
                Start(int.Parse(args[0]), args[1], args[2], args[3]);
                Console.WriteLine($"Serving release {args[1]} on http://127.0.0.1:{args[0]}/");
            }
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string version, string notes, string zipPath)
        {
            string root = $"http://127.0.0.1:{port}/";
            string release = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "tag_name", "v" + version },
                { "body", notes },
                { "assets", new[] { new Dictionary<string, object> { { "name", "UjAPI_Update.zip" }, { "browser_download_url", root + "download/UjAPI_Update.zip" } } } },
            });
            return Serve(port, (request, response) =>
            {
                string path = request.Url.AbsolutePath;
                return path.EndsWith("/releases/latest") ? Encoding.UTF8.GetBytes(release)
                    : path == "/download/UjAPI_Update.zip" ? File.ReadAllBytes(zipPath)
                    : path == "/" ? new byte[0] : null;
            });
        }

        /// <summary>
        /// The GUI's update server: products maps a product to its version and zip.
        /// </summary>
        public static HttpListener StartUpdates(int port, Dictionary<string, string[]> products)
        {
            return Serve(port, (request, response) =>
            {
                if (request.Url.AbsolutePath != "/v1/updates/archive" || !products.TryGetValue(request.QueryString["product"] ?? "", out string[] served))
                    return null;
                if (request.HttpMethod == "HEAD" && request.QueryString["currentVersion"] == served[0])
                {
                    response.StatusCode = 204;
                    return new byte[0];
                }
                response.AddHeader("X-Actual-Version", served[0]);
                return request.HttpMethod == "HEAD" ? new byte[0] : File.ReadAllBytes(served[1]);
            });
        }

        /// <summary>
        /// Answers each request on 127.0.0.1 with the body the handler gives (none for HEAD), or 404 for null.
        /// </summary>
        static HttpListener Serve(int port, Func<HttpListenerRequest, HttpListenerResponse, byte[]> handler)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    byte[] body = handler(context.Request, context.Response);
                    if (body == null)
                        context.Response.StatusCode = 404;
                    else if (context.Request.HttpMethod != "HEAD")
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
