using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Web;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using MihaZupan;
using Newtonsoft.Json;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    /// <summary>
    /// Serves slot variables fetched as a JSON object from SourceUrl, one set per player, and
    /// refetches them when a player joins or when the watched processor reports an update.
    /// </summary>
    public class WebVariableResolver : ISlotVariablesResolver, IDisposable, IBinaryStructure
    {
        public event VariablesUpdatedDelegate? Updated;
        public string Prefix { get; set; } = null!;

        public VariableResolversEnum Type => VariableResolversEnum.Web;

        public string SourceUrl { get; set; } = null!;

        public SocksOptions? SocksOptions { get; set; }


        /// <summary>
        /// Keys are player ids; each inner map holds upper-cased variable names without the prefix.
        /// </summary>
        private readonly ConcurrentDictionary<byte, ConcurrentDictionary<string, string>> _playerVariables =
            new ConcurrentDictionary<byte, ConcurrentDictionary<string, string>>();

        /// <summary>
        /// At most one request thread per player; its token source lets a newer request or a leave
        /// cancel it.
        /// </summary>
        private readonly ConcurrentDictionary<byte, KeyValuePair<CancellationTokenSource, Thread>>
            _playerVariablesRequest =
                new ConcurrentDictionary<byte, KeyValuePair<CancellationTokenSource, Thread>>();

        /// <summary>
        /// Last URL requested per player, used to skip a refetch when the resolved URL has not
        /// changed.
        /// </summary>
        private readonly ConcurrentDictionary<byte, string> _playerLastUrlRequest =
            new ConcurrentDictionary<byte, string>();

        private readonly Connector? _connector;

        private readonly AbstractVariableProcessor? _variableProcessor;
        private readonly ISlotVariablesResolver _parentResolver;

        public WebVariableResolver(AbstractVariableProcessor? playerEvents, ISlotVariablesResolver parentResolver,
            Connector? connector = null)
        {
            _variableProcessor = playerEvents;
            _parentResolver = parentResolver;
            _connector = connector;
            if (_variableProcessor != null)
            {
                _variableProcessor.PlayerStateChanged += PlayerEventsStateChange;
                _variableProcessor.Updated += VariablesUpdated;
            }
            
            // Proxy settings come from the connector only at construction; without a connector the
            // proxy stays off unless set later.
            SocksOptions = connector?.Settings.SocksOptions;
        }

        private void VariablesUpdated(ISlotVariablesResolver source, byte playerId)
        {
            RequestVariables(playerId);
        }

        public string? ResolveVariable(byte playerId, string variableName)
        {
            // The prefix is compared upper-cased, so a lower-case prefix still matches names like
            // "PRE_X" ("pre" matches "PRE_X", leaving "X").
            if (!variableName.StartsWith(Prefix.ToUpper() + '_')) return null;
            // Stripping uses Prefix.Length plus one for the underscore, which relies on ToUpper
            // keeping the prefix length.
            variableName = variableName.Substring(Prefix.Length + 1);
            if (_playerVariables.TryGetValue(playerId, out var playerData) &&
                playerData.TryGetValue(variableName, out var resolvedValue))
                return resolvedValue;
            return null;
        }

        public IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
        {
            var result = new Dictionary<string, string>();
            if (_playerVariables.TryGetValue(playerId, out var playerData))
                foreach (var item in playerData)
                    result.Add(Prefix + '_' + item.Key, item.Value);

            return result;
        }

        private void PlayerEventsStateChange(byte playerId, PlayerStateType state)
        {
            switch (state)
            {
                case PlayerStateType.Joined:
                    RequestVariables(playerId);
                    break;
                case PlayerStateType.Left:
                    // Cancelling aborts the in-flight web request; the thread then clears its own
                    // entries in its finally block.
                    if (_playerVariablesRequest.TryRemove(playerId, out var runningThread))
                        runningThread.Key.Cancel();
                    _playerVariables.TryRemove(playerId, out _);
                    // Forgetting the last URL makes a rejoin fetch again even if the URL is the
                    // same.
                    _playerLastUrlRequest.TryRemove(playerId, out _);
                    break;
            }
        }

        private void RequestVariables(byte playerId)
        {
            var requestUrl = GenerateRequestUrl(playerId);
            // Identical URL means the variables it depends on did not change, so no new request is
            // made.
            if (_playerLastUrlRequest.TryGetValue(playerId, out var lastUrlRequest) &&
                lastUrlRequest.Equals(requestUrl))
                return;

            if (_playerVariablesRequest.TryGetValue(playerId, out var currentRunningThread))
            {
                // The Updated event can fire on the request thread itself; joining it there would
                // deadlock, so the refresh is skipped.
                if (Thread.CurrentThread == currentRunningThread.Value)
                    return;
                currentRunningThread.Key.Cancel();
                // Waits for the old thread to finish so it cannot overwrite the newer result after
                // this one starts.
                if (currentRunningThread.Value.IsAlive)
                    currentRunningThread.Value.Join();
                currentRunningThread.Key.Dispose();
            }

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            var requestAction = GetRequestAction(playerId, requestUrl, cancellationTokenSource.Token);

            Thread requestThread = new Thread(() =>
            {
                try
                {
                    // Recorded before the request runs so repeated triggers during the fetch are
                    // skipped; removed again on failure so a later trigger retries.
                    _playerLastUrlRequest[playerId] = requestUrl;
                    requestAction.Invoke();
                }
                catch (WebException webException)
                {
                    _playerLastUrlRequest.TryRemove(playerId, out _);
                    // Cancelled requests are expected when a player leaves or a newer request
                    // replaces this one, so they are not logged.
                    if (webException.Status != WebExceptionStatus.RequestCanceled)
                        Console.WriteLine(webException);
                }
                catch (Exception exception)
                {
                    _playerLastUrlRequest.TryRemove(playerId, out _);
                    Console.WriteLine(exception);
                }
                finally
                {
                    _playerVariablesRequest.TryRemove(playerId, out _);
                    cancellationTokenSource.Dispose();
                }
            });
            requestThread.Name = "HTTP-Request";

            // Added before Start, so a thread that finishes at once still removes its own entry.
            _playerVariablesRequest.TryAdd(playerId,
                new KeyValuePair<CancellationTokenSource, Thread>(cancellationTokenSource, requestThread));
            requestThread.Start();
        }

        private Action GetRequestAction(byte playerId, string url, CancellationToken cancellationToken)
        {
            return () =>
            {
                WebRequest request = WebRequest.Create(url);
                // Timeout in milliseconds: 15000 gives a 15 second limit on the request.
                request.Timeout = 15000;
                request.Method = "GET";
                if (SocksOptions != null && SocksOptions.HttpRequestsViaSocks)
                    request.Proxy = new HttpToSocks5Proxy(SocksOptions.SocksHost, SocksOptions.SocksPort);

                // Abort makes GetResponse throw a WebException with status RequestCanceled.
                cancellationToken.Register(() => { request.Abort(); });

                using WebResponse response = request.GetResponse();
                ContentType contentType = new ContentType(response.ContentType);
                // Parameters such as charset are ignored; only the media type must be
                // application/json.
                if (contentType.MediaType != "application/json")
                    throw new IOException("Unexpected response content type " + contentType.MediaType);

                var data = new StreamReader(response.GetResponseStream()).ReadToEnd();
                // The body must be a JSON object; nested values become their ToString text and
                // null becomes an empty string.
                IDictionary<string, object> parsedData = JsonConvert.DeserializeObject<IDictionary<string, object>>(data);
                ConcurrentDictionary<string, string> rawData = new ConcurrentDictionary<string, string>();
                foreach (var kvp in parsedData)
                    rawData.TryAdd(kvp.Key.ToUpper(), kvp.Value?.ToString() ?? "");
                // A fetch cancelled meanwhile (the player left, or a newer request replaced it)
                // stores nothing.
                if (cancellationToken.IsCancellationRequested)
                    return;
                // The whole map is replaced at once, so readers never see a half-filled set.
                _playerVariables[playerId] = rawData;
                Updated?.Invoke(this, playerId);
            };
        }

        private string GenerateRequestUrl(byte playerId)
        {
            Uri uri = new Uri(SourceUrl);
            var parsedQuery = HttpUtility.ParseQueryString(uri.Query);
            foreach (var key in parsedQuery.AllKeys)
            {
                // Only the first value of a repeated key is checked, and Set replaces every value
                // of that key.
                var value = parsedQuery.GetValues(key)[0];
                if (value != null && value.StartsWith("$"))
                {
                    // A "$NAME" query value is replaced by the parent resolver's value for NAME;
                    // an unresolved name gives null.
                    parsedQuery.Set(key, _parentResolver.ResolveVariable(playerId, value.Substring(1)));
                }
            }

            return $"{uri.Scheme}://{uri.Host}:{uri.Port}{uri.AbsolutePath}?{parsedQuery}";
        }

        public void Dispose()
        {
            if (_variableProcessor != null)
            {
                _variableProcessor.PlayerStateChanged -= PlayerEventsStateChange;
                _variableProcessor.Updated -= VariablesUpdated;
            }

            foreach (var cancellationData in _playerVariablesRequest)
            {
                cancellationData.Value.Key.Cancel();
                cancellationData.Value.Key.Dispose();
            }
        }


        /// <summary>
        /// Layout: SourceUrl as UTF-8 followed by a zero byte; the prefix and proxy settings are
        /// not stored.
        /// </summary>
        public byte[] Assembly()
        {
            var memoryStream = new MemoryStream();
            var binaryWriter = new BinaryWriter(memoryStream);
            var enc = new UTF8Encoding();
            binaryWriter.Write(enc.GetBytes(SourceUrl));
            binaryWriter.Write((byte) 0x00);
            return memoryStream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var binaryReader = new BinaryReader(new MemoryStream(data, false));
            SourceUrl = binaryReader.ReadNullTerminated();
        }
    }
}
