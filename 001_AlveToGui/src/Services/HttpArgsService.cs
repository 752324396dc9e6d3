/*
 * Runs a local HTTP listener on the loopback address that turns each incoming request into a
 * protocol URL and raises UrlReceived with it. Requests are served one at a time on a dedicated
 * thread until Dispose closes the listener.
 */
using System;
using System.Net;
using System.Threading;
using NLog;
using System.Windows;

namespace AlveTo.Gui.Services
{
    public class HttpArgsService : IDisposable
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public delegate void UrlReceivedEvent(string url);

        public event UrlReceivedEvent UrlReceived;

        private HttpListener server;

        public HttpArgsService()
        {
            try
            {
                server = new HttpListener();
                server.Prefixes.Add("http://127.0.0.1:44771/addgame/");
                server.Start();

                // A foreground thread: it keeps the process alive while the listener is still
                // listening.
                new Thread(ReadRequestsThread).Start();
            }
            catch (Exception e)
            {
                log.Error(e, "Unexcepted exception in constructor");
            }
        }

        public void Dispose()
        {
            // Closing stops the listener, so the pending GetContext throws, the error is logged,
            // and the loop exits once IsListening is false.
            server.Close();
        }

        private void ReadRequestsThread()
        {
            while (server.IsListening)
            {
                try
                {
                    var context = server.GetContext();

                    try
                    {
                        // Example: path "/addgame/x" with query "?a=1" becomes Protocol +
                        // "://addgame/x?a=1". UrlReceived runs on the listener thread, not the UI
                        // thread.
                        string url = RegisterProtocolService.Protocol + "://" + context.Request.Url.AbsolutePath.Substring(1) + context.Request.Url.Query;
                        context.Response.AddHeader("Access-Control-Allow-Origin", "*");

                        UrlReceived?.Invoke(url);

                        context.Response.StatusCode = 200;
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, "Exception while processing request");
                        context.Response.StatusCode = 500;
                    }

                    context.Response.Close();
                }
                catch (Exception e)
                {
                    log.Error(e, "Unexcepted exception");
                }
            }
        }
    }
}
