/*
 * Supplies player variables fetched over HTTP as JSON. On a join or variable update from the
 * processor, RequestVariables builds the URL, filling $-marked query values from the parent
 * resolver, and starts a background GET unless that URL was the last one requested; a newer
 * request cancels and waits for the previous one. The response replaces the player's cache and
 * raises Updated, and ResolveVariable serves prefixed names from that cache. Leaving cancels the
 * fetch and drops the cache.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Web;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    public class WebVariableResolver : ISlotVariablesResolver, IDisposable, IBinaryStructure
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private Connector _connector;
        private AbstractVariableProcessor _variableProcessor;
        private ISlotVariablesResolver _parentResolver;
        public event VariablesUpdatedDelegate Updated;

        public string Prefix { get; set; }
        public VariableResolversEnum Type => VariableResolversEnum.Web;

        public SocksOptions SocksOptions { get; set; }

        public string SourceUrl { get; set; }

        /// <summary>
        /// Per player, the last fetched variables keyed by upper-cased JSON name without prefix;
        /// each fetch swaps in a whole new dictionary.
        /// </summary>
        private ConcurrentDictionary<byte, ConcurrentDictionary<string, string>> _playerVariables = new ConcurrentDictionary<byte, ConcurrentDictionary<string, string>>();
        /// <summary>
        /// The in-flight fetch per player: its cancellation source and thread, removed by that
        /// thread when it ends.
        /// </summary>
        private ConcurrentDictionary<byte, KeyValuePair<CancellationTokenSource, Thread>> _playerVariablesRequest = new ConcurrentDictionary<byte, KeyValuePair<CancellationTokenSource, Thread>>();
        /// <summary>
        /// URL of the last started fetch per player, used to skip repeats; cleared on failure or
        /// leave so the URL can be fetched again.
        /// </summary>
        private ConcurrentDictionary<byte, string> _playerLastUrlRequest = new ConcurrentDictionary<byte, string>();

        /// <summary>
        /// Subscribes to the processor's events when one is given, which Dispose undoes;
        /// SocksOptions stays null without a connector.
        /// </summary>
        public WebVariableResolver(AbstractVariableProcessor playerEvents, ISlotVariablesResolver parentResolver, Connector connector = null)
        {
            _variableProcessor = playerEvents;
            _parentResolver = parentResolver;
            _connector = connector;
            if (_variableProcessor != null)
            {
                _variableProcessor.PlayerStateChanged += PlayerEventsStateChange;
                _variableProcessor.Updated += VariablesUpdated;
            }

            SocksOptions = connector?.Settings.SocksOptions;
        }

        private void VariablesUpdated(ISlotVariablesResolver source, byte playerId)
        {
            RequestVariables(playerId);
        }

        /// <summary>
        /// Prefix must be set. The name must start with the upper-cased prefix and an underscore:
        /// Prefix "web" and "WEB_RANK" look up "RANK"; cached keys are upper case, so a lower-case
        /// remainder finds nothing.
        /// </summary>
        public string ResolveVariable(byte playerId, string variableName)
        {
            if (!variableName.StartsWith(Prefix.ToUpper() + "_"))
            {
                return null;
            }

            variableName = variableName.Substring(Prefix.Length + 1);

            if (_playerVariables.TryGetValue(playerId, out var variables))
            {
                if(variables.TryGetValue(variableName, out var value))
                {
                    return value;
                }
            }

            return null;
        }

        public IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
        {
            var dic = new Dictionary<string, string>();

            if (_playerVariables.TryGetValue(playerId, out var variables))
            {
                foreach (var kv in variables)
                {
                    // Keys use Prefix as set, not upper-cased, e.g. "web_RANK".
                    dic.Add(Prefix + "_" + kv.Key, kv.Value);
                }
            }

            return dic;
        }

        /// <summary>
        /// Forgetting the cache and last URL makes a rejoin under the same id fetch afresh.
        /// </summary>
        private void PlayerEventsStateChange(byte playerId, PlayerStateType state)
        {
            if (state == PlayerStateType.Left)
            {
                if(_playerVariablesRequest.TryRemove(playerId, out var requestTuple))
                {
                    requestTuple.Key.Cancel();
                }
                _playerVariables.TryRemove(playerId, out var playerVars);
                _playerLastUrlRequest.TryRemove(playerId, out var lastUrlRequest);
            }
            else if (state == PlayerStateType.Joined)
            {
                RequestVariables(playerId);
            }
        }

        private void RequestVariables(byte playerId)
        {
            var requestUrl = GenerateRequestUrl(playerId);
            if (_playerLastUrlRequest.TryGetValue(playerId, out var lastRequest) && lastRequest.Equals(requestUrl))
            {
                return;
            }

            if (_playerVariablesRequest.TryGetValue(playerId, out var reqTuple))
            {
                // Reached when Updated, raised on the fetch thread, leads back here; joining the
                // current thread would never return, so the request is dropped.
                if (Thread.CurrentThread == reqTuple.Value)
                {
                    return;
                }
                // Waiting lets the old thread's finally remove its entry first, so TryAdd for the
                // new fetch succeeds.
                reqTuple.Key.Cancel();
                if (reqTuple.Value.IsAlive)
                {
                    reqTuple.Value.Join();
                }
                reqTuple.Key.Dispose();
            }

            var cancelSource = new CancellationTokenSource();
            var action = GetRequestAction(playerId, requestUrl, cancelSource.Token);

            var newThread = new Thread(() =>
            {
                try
                {
                    try
                    {
                        // Recorded as the fetch starts so identical requests meanwhile are
                        // skipped; both catch blocks undo it so the URL can be retried.
                        _playerLastUrlRequest[playerId] = requestUrl;
                        action();
                    }
                    catch (WebException e)
                    {
                        _playerLastUrlRequest.TryRemove(playerId, out var removedUrl);
                        // Ignore explicit Abort
                        if (e.Status != WebExceptionStatus.RequestCanceled)
                        {
                            log.Warn(e, "Exception when requesting variables");
                        }
                    }
                    catch (Exception e)
                    {
                        _playerLastUrlRequest.TryRemove(playerId, out var removedUrl);
                        log.Warn(e, "Exception when requesting variables");
                    }
                }
                finally
                {
                    _playerVariablesRequest.TryRemove(playerId, out var removedTuple);
                    cancelSource.Dispose();
                }
            })
            {
                Name = "HTTP-Request"
            };
            // Added before Start, so a fetch that ends at once still removes its own entry.
            _playerVariablesRequest.TryAdd(playerId, new KeyValuePair<CancellationTokenSource, Thread>(cancelSource, newThread));
            newThread.Start();
        }

        /// <summary>
        /// Builds a GET with a 15-second timeout through the proxy from SocksOptions; cancelling
        /// the token aborts it, which surfaces as the RequestCanceled WebException the thread does
        /// not log.
        /// </summary>
        private Action GetRequestAction(byte playerId, string url, CancellationToken cancellationToken)
        {
            return () =>
            {
                var webRequest = WebRequest.Create(url);

                // Fuck infinite timeout
                webRequest.Timeout = 15 * 1000;
                webRequest.Method = "GET";
                webRequest.Proxy = Connector.GetWebProxy(SocksOptions);

                cancellationToken.Register(() => { webRequest.Abort(); });

                using var webResponse = webRequest.GetResponse();
                var contentType = new ContentType(webResponse.ContentType);
                // Only the media type is checked, so a charset parameter is accepted; anything
                // else throws and is logged by the thread.
                if (contentType.MediaType != "application/json")
                {
                    throw new IOException("Unexpected response content type " +
                                          contentType.MediaType);
                }

                var response = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                var jsonObj =
                    JsonConvert.DeserializeObject<IDictionary<string, object>>(response);
                var newData = new ConcurrentDictionary<string, string>();
                foreach (var kv in jsonObj)
                {
                    // Keys are upper-cased and values stringified, null becoming empty:
                    // {"rank":5,"clan":null} gives RANK="5" and CLAN=""; of keys differing only in
                    // case, the first wins.
                    newData.TryAdd(kv.Key.ToUpper(), kv.Value?.ToString() ?? "");
                }

                // A fetch cancelled meanwhile (the player left, or a newer request replaced it)
                // stores nothing.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                // A single assignment, so readers see the old set or the new one, never a mix.
                _playerVariables[playerId] = newData;
                Updated?.Invoke(this, playerId);
            };
        }

        /// <summary>
        /// A query value starting with $ becomes the parent resolver's value for the rest of the
        /// name, e.g. ?name=$PLAYER_NAME gives ?name=Bob. Only a key's first value is checked, and
        /// the port is always written out.
        /// </summary>
        private string GenerateRequestUrl(byte playerId)
        {
            var url = new Uri(SourceUrl);
            var query = HttpUtility.ParseQueryString(url.Query);

            foreach (var key in query.AllKeys)
            {
                var queryValue = query.GetValues(key)[0];
                if (queryValue != null && queryValue.StartsWith("$"))
                {
                    query.Set(key, _parentResolver.ResolveVariable(playerId, queryValue.Substring(1)));
                }
            }

            return $"{url.Scheme}://{url.Host}:{url.Port}{url.AbsolutePath}?{query}";
        }

        /// <summary>
        /// Cancels every in-flight fetch but neither waits for the threads nor clears cached
        /// variables.
        /// </summary>
        public void Dispose()
        {
            if (_variableProcessor != null)
            {
                _variableProcessor.PlayerStateChanged -= PlayerEventsStateChange;
                _variableProcessor.Updated -= VariablesUpdated;
            }

            foreach (var reqTuple in _playerVariablesRequest)
            {
                reqTuple.Value.Key.Cancel();
                reqTuple.Value.Key.Dispose();
            }
        }

        /// <summary>
        /// Only SourceUrl is written, as UTF-8 plus a zero byte; Prefix and SocksOptions are not.
        /// </summary>
        public byte[] Assembly()
        {
            var ms = new MemoryStream();
            var writer = new BinaryWriter(ms);
            var encoding = new UTF8Encoding();

            // SourceUrl
            writer.Write(encoding.GetBytes(SourceUrl));
            writer.Write((byte)0); // Nullable

            return ms.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data, false));

            // SourceUrl
            SourceUrl = reader.ReadNullTerminated();
        }
    }
}
