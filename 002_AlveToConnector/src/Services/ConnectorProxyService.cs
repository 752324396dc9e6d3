using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Exceptions;
using AlveTo.Connector.Services.Interfaces;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
#if WINDOWS
using System.Windows.Forms;
#endif

namespace AlveTo.Connector.Services
{
    public class ConnectorProxyService : IDisposable
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        // Connections
        private Connector connector;
        private RemoteSocketWorker remoteSocketWorker;
        private LocalSocketWorker localSocketWorker;

        private BlockingCollection<PacketInfo> packetsToLocalSocket = new BlockingCollection<PacketInfo>(new ConcurrentQueue<PacketInfo>());
        private BlockingCollection<PacketInfo> packetsToRemoteSocket = new BlockingCollection<PacketInfo>(new ConcurrentQueue<PacketInfo>());
        // Packets queued for the remote socket that are not handled yet
        private int remotePacketsPending;
        private LobbyState lobbyState;

        // Services
        private IReadOnlyList<IFeature> enabledFeatures;
        private FeatureCollections featureCollections = new FeatureCollections();

        private LanGame lanGame;
        private Guid gameUid = Guid.NewGuid();
        private int disposed;

        private delegate void HandledException(Exception e);

        /// <summary>
        /// This pairs a packet with the Type that produced it, so PreSend handlers receive the same
        /// source tag the packet was queued with.
        /// </summary>
        class PacketInfo
        {
            Type _source;
            WarcraftIIIPacket _packet;

            public Type Source
            {
                get => _source;
                set => _source = value;
            }

            public WarcraftIIIPacket Packet
            {
                get => _packet;
                set => _packet = value;
            }
        }

        public bool HasLocalSocket => localSocketWorker != null;
        public bool HasRemoteSocket => remoteSocketWorker != null;
        public LobbyState LobbyState
        {
            get => lobbyState;
            // The value can be assigned only once. A second assignment throws, even with the same
            // value.
            set
            {
                if (lobbyState != null)
                {
                    throw new InvalidOperationException("LobbyState already initialized");
                }
                lobbyState = value;
            }
        }
        public LanGame LanGame { get => lanGame; }
        public Guid GameUid { get => gameUid; }
        public Connector Connector { get => connector; }
        public IReadOnlyList<IFeature> EnabledFeatures
        {
            // The value can be assigned only once. Assigning it builds every sorted handler list
            // that ProcessIncomingPacket and ProcessDisconnect iterate. Those lists stay null
            // until this setter runs, so it must run before any packet or disconnect is processed.
            get => enabledFeatures; set
            {
                if (enabledFeatures != null)
                {
                    throw new InvalidOperationException("EnabledFeatures already initialized");
                }
                enabledFeatures = value;

                featureCollections.SortedPacketHandlersFromLocal = new List<IPacketHandler>();
                featureCollections.SortedPacketHandlersFromRemote = new List<IPacketHandler>();
                foreach (var feature in value)
                {
                    if (feature is IPacketHandler)
                    {
                        featureCollections.SortedPacketHandlersFromLocal.Add((IPacketHandler)feature);
                        featureCollections.SortedPacketHandlersFromRemote.Add((IPacketHandler)feature);
                    }
                }
                // Handlers are sorted by descending order value, so the handler with the highest
                // OrderFromLocal runs first. For example, orders 10, 5 and 1 run as 10, 5, 1. The
                // comparer subtracts the two orders, so it relies on the order values staying small
                // enough that the difference cannot overflow an int.
                featureCollections.SortedPacketHandlersFromLocal.Sort((a, b) => b.OrderFromLocal - a.OrderFromLocal);
                featureCollections.SortedPacketHandlersFromRemote.Sort((a, b) => b.OrderFromRemote - a.OrderFromRemote);

                featureCollections.SortedPrePacketHandlersFromLocal = new List<IPrePacketHandler>();
                featureCollections.SortedPrePacketHandlersFromRemote = new List<IPrePacketHandler>();
                foreach (var feature in value)
                {
                    if (feature is IPrePacketHandler)
                    {
                        featureCollections.SortedPrePacketHandlersFromLocal.Add((IPrePacketHandler)feature);
                        featureCollections.SortedPrePacketHandlersFromRemote.Add((IPrePacketHandler)feature);
                    }
                }
                featureCollections.SortedPrePacketHandlersFromLocal.Sort((a, b) => b.OrderFromPreLocal - a.OrderFromPreLocal);
                featureCollections.SortedPrePacketHandlersFromRemote.Sort((a, b) => b.OrderFromPreRemote - a.OrderFromPreRemote);

                featureCollections.SortedDisconnectHooks = new List<IDisconnectHook>();
                foreach (var feature in value)
                {
                    if (feature is IDisconnectHook)
                    {
                        featureCollections.SortedDisconnectHooks.Add(feature as IDisconnectHook);
                    }
                }
                // Disconnect hooks that are not also IFeature sort with order 0. A hook whose
                // order is higher than another's runs earlier and can decide the outcome first.
                featureCollections.SortedDisconnectHooks.Sort((a, b) => ((b as IFeature)?.Order ?? 0) - ((a as IFeature)?.Order ?? 0));

                log.Debug($"Enabled {enabledFeatures.Count} game features");
                log.Trace($"Enabled {featureCollections.SortedDisconnectHooks.Count} disconnect hooks");
                log.Trace($"Enabled {featureCollections.SortedPrePacketHandlersFromLocal.Count} pre packet handlers from local");
                log.Trace($"Enabled {featureCollections.SortedPrePacketHandlersFromRemote.Count} pre packet handlers from remote");
                log.Trace($"Enabled {featureCollections.SortedPacketHandlersFromLocal.Count} packet handlers from local");
                log.Trace($"Enabled {featureCollections.SortedPacketHandlersFromRemote.Count} packet handlers from remote");
            }
        }

        public ConnectorProxyService(Connector connector, WarcraftIIISocket localSocket, WarcraftIIISocket remoteSocket, LanGame lanGame)
        {
            this.connector = connector;
            this.lanGame = lanGame;

            SetupLocalSocket(localSocket);
            // The remote worker is created here without starting. Its threads start only in Start,
            // together with the local ones.
            SetupRemoteSocket(remoteSocket, false);
        }


        public void SetupLocalSocket(WarcraftIIISocket localSocket)
        {
            if (localSocketWorker != null)
            {
                throw new InvalidOperationException("Local socket already connected");
            }
            localSocketWorker = new LocalSocketWorker(localSocket, this);
            localSocketWorker.Exception += LocalWorkerExceptionHandler;
        }

        /// <summary>
        /// With autostart the remote threads begin at once. This suits attaching a new remote side
        /// to a service that is already running.
        /// </summary>
        public void SetupRemoteSocket(WarcraftIIISocket remoteSocket, bool autostart = false)
        {
            if (remoteSocketWorker != null)
            {
                throw new InvalidOperationException("Remote socket already connected");
            }
            remoteSocketWorker = new RemoteSocketWorker(remoteSocket, this);
            remoteSocketWorker.Exception += RemoteWorkerExceptionHandler;

            if (autostart)
            {
                remoteSocketWorker.Start();
            }
        }

        private void LocalWorkerExceptionHandler(Exception e)
        {
            log.Debug(e, "Local socket worker catched exception");
            ProcessDisconnect(Source.Local);
        }

        private void RemoteWorkerExceptionHandler(Exception e)
        {
            log.Debug(e, "Remote socket worker catched exception");
            ProcessDisconnect(Source.Remote);
        }

        /// <summary>
        /// The type argument is not used. Every feature-requested disconnect is reported to the
        /// hooks as Source.Plugin.
        /// </summary>
        public void Disconnect(Type type)
        {
            log.Debug("Feature required disconnect");
            ProcessDisconnect(Source.Plugin);
        }

        private void ProcessDisconnect(Source source)
        {
            DisconnectContinueAction mostImportantAction = DisconnectContinueAction.Dispose;
            try
            {
                // The first hook that returns something other than Dispose wins and stops the
                // loop. Later hooks are never asked in that case. A hook that throws keeps the
                // current action, so a failing hook never blocks disposal.
                foreach (var item in featureCollections.SortedDisconnectHooks ?? new List<IDisconnectHook>())
                {
                    DisconnectContinueAction action = mostImportantAction;
                    try
                    {
                        action = item.OnDisconnect(source);
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, $"An exception was thrown during the call to OnDisconnect. Type = {item.GetType()}");
                    }
                    if (mostImportantAction != action)
                    {
                        log.Debug($"Featire {item.GetType()} prevent default action");
                        mostImportantAction = action;
                        break;
                    }
                }

                // Dispose tears down both sides. None keeps the service alive and drops only the
                // side that failed, so the other side can keep working.
                if (mostImportantAction == DisconnectContinueAction.Dispose)
                {
                    log.Trace("Disposing proxy service");
                    Dispose();
                    return;
                }
                else if (mostImportantAction == DisconnectContinueAction.None)
                {
                    if (source == Source.Local)
                    {
                        // The worker is nulled before the queue is drained. That way,
                        // QueueLocalSocketPacket called from handlers during the drain goes
                        // straight to the handlers instead of into a queue nobody reads.
                        localSocketWorker.Dispose();
                        localSocketWorker = null;
                        log.Trace($"Disposing local socket. Remaining packets = {packetsToLocalSocket?.Count}");
                        if (packetsToLocalSocket != null)
                        {
                            // Packets already queued for the closed local side are still shown to
                            // the remote PreSend handlers. This lets features see or redirect them
                            // instead of losing them silently. TryTake without a timeout returns
                            // false once the queue is empty, so the loop ends.
                            while (packetsToLocalSocket.TryTake(out PacketInfo info))
                            {
                                ProcessIncomingPacket(Source.Remote, HandlerType.PreSend, info.Packet, info.Source);
                            }
                        }
                    }
                    else if (source == Source.Remote)
                    {
                        remoteSocketWorker.Dispose();
                        remoteSocketWorker = null;
                        log.Trace($"Disposing remote socket. Remaining packets = {packetsToRemoteSocket?.Count}");
                        if (packetsToRemoteSocket != null)
                        {
                            // This mirrors the local case. Queued outbound packets go through the
                            // local PreSend handlers even though they will never reach the remote
                            // socket.
                            while (packetsToRemoteSocket.TryTake(out PacketInfo info))
                            {
                                ProcessIncomingPacket(Source.Local, HandlerType.PreSend, info.Packet, info.Source);
                                System.Threading.Interlocked.Decrement(ref remotePacketsPending);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                log.Error(e, $"Unexpected exception during a call to ProcessDisconnect. Source = {source}, Continue action = {mostImportantAction}");
#if WINDOWS
                MessageBox.Show($"Отправьте эту ошибку в Discord\nUnexpected exception during a call to ProcessDisconnect. Source = {source}, Continue action = {mostImportantAction}", "Ошибка, которую хотим устранить");
#endif
                Dispose();
            }
        }
        /// <summary>
        /// Closing the socket makes the remote reader fail. Its exception handler then drives the
        /// usual disconnect processing.
        /// </summary>
        internal void DisconnectFromRemote()
        {
            remoteSocketWorker.Close();
        }

        public void Start()
        {
            // If no features were assigned, an empty list is set here so the sorted handler lists
            // exist before the worker threads start reading them. The assignment happens only
            // once, because the setter throws on a second assignment.
            if (EnabledFeatures == null)
            {
                EnabledFeatures = new List<IFeature>();
            }
            log.Trace("Proxy service started");

            // Both workers must already exist. The constructor creates them, and SetupRemoteSocket
            // throws if one is already present.
            remoteSocketWorker.Start();
            localSocketWorker.Start();
        }

        public void Dispose()
        {
            // Both workers' failures and a feature's disconnect can lead here; only the first call
            // releases the service.
            if (System.Threading.Interlocked.Exchange(ref disposed, 1) == 1)
            {
                return;
            }
            log.Trace("Disposing proxy disposed");
            remoteSocketWorker?.Dispose();
            localSocketWorker?.Dispose();
            packetsToLocalSocket?.Dispose();
            packetsToRemoteSocket?.Dispose();
            packetsToLocalSocket = null;
            packetsToRemoteSocket = null;

            // Before Start or the EnabledFeatures setter there are no features to release.
            foreach (var item in enabledFeatures ?? new List<IFeature>())
            {
                if (item is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
            // The service unregisters itself from the owning connector only after its sockets and
            // queues are released.
            connector.RemoveConnection(this);
        }

        public void QueueLocalSocketPacket(WarcraftIIIPacket packet, Type source)
        {
            // When the local side is gone, the packet cannot be queued. Instead it goes straight
            // to the remote-side PreSend handlers on the calling thread.
            if (localSocketWorker == null)
            {
                ProcessIncomingPacket(Source.Remote, HandlerType.PreSend, packet, source);
                return;
            }
            packetsToLocalSocket.Add(new PacketInfo { Packet = packet, Source = source });
        }

        /// <summary>
        /// This writes to the socket immediately on the calling thread, bypassing the queue and
        /// every handler.
        /// </summary>
        public void SendToLocalSocket(WarcraftIIIPacket packet)
        {
            if (localSocketWorker == null)
            {
                throw new InvalidOperationException("Local socket not connected");
            }
            localSocketWorker.SendToSocket(packet);
        }

        public void SendToRemoteSocket(WarcraftIIIPacket packet)
        {
            if (remoteSocketWorker == null)
            {
                throw new InvalidOperationException("Remote socket not connected");
            }
            remoteSocketWorker.SendToSocket(packet);
        }

        public void QueueRemoteSocketPacket(WarcraftIIIPacket packet, Type source)
        {
            // When the remote side is gone, the packet is handed to the local-side PreSend
            // handlers directly, mirroring QueueLocalSocketPacket.
            if(remoteSocketWorker == null)
            {
                ProcessIncomingPacket(Source.Local, HandlerType.PreSend, packet, source);
                return;
            }
            System.Threading.Interlocked.Increment(ref remotePacketsPending);
            packetsToRemoteSocket.Add(new PacketInfo { Packet = packet, Source = source });
        }

        /// <summary>
        /// Waits, at most five seconds, until every packet queued for the remote socket is handled,
        /// or the remote side or the service is gone.
        /// </summary>
        internal void WaitRemoteSocketPackets()
        {
            System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref remotePacketsPending) == 0 || remoteSocketWorker == null || disposed == 1, 5000);
        }

        /// <summary>
        /// This runs the enabled handlers for one direction and stage. It returns true when at
        /// least one handler returned Skip or NoSend, and the caller then drops the packet. Skip
        /// also stops later handlers from seeing it. NoSend lets the remaining handlers still run.
        /// A handler that throws counts as None.
        /// </summary>
        bool ProcessIncomingPacket(Source source, HandlerType place, WarcraftIIIPacket packet, Type packetSource)
        {
            bool result = false;
            if (place == HandlerType.PreQueue)
            {
                if (source == Source.Local)
                {
                    foreach (var enabledHook in featureCollections.SortedPrePacketHandlersFromLocal)
                    {
                        PacketContinueAction action = PacketContinueAction.None;
                        try
                        {
                            action = enabledHook.OnPreLocalPacket(packet, packetSource);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, $"An exception was thrown during the call to OnPreLocalPacket. Type = {enabledHook.GetType()}");
                        }
                        if (action == PacketContinueAction.Skip)
                        {
                            result = true;
                            break;
                        }
                        else if (action == PacketContinueAction.NoSend)
                        {
                            result = true;
                        }
                    }
                }
                else if (source == Source.Remote)
                {
                    foreach (var enabledHook in featureCollections.SortedPrePacketHandlersFromRemote)
                    {
                        PacketContinueAction action = PacketContinueAction.None;
                        try
                        {
                            action = enabledHook.OnPreRemotePacket(packet, packetSource);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, $"An exception was thrown during the call to OnPreRemotePacket. Type = {enabledHook.GetType()}");
                        }
                        if (action == PacketContinueAction.Skip)
                        {
                            result = true;
                            break;
                        }
                        else if (action == PacketContinueAction.NoSend)
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (place == HandlerType.PreSend)
            {
                if (source == Source.Local)
                {
                    foreach (var enabledHook in featureCollections.SortedPacketHandlersFromLocal)
                    {
                        PacketContinueAction action = PacketContinueAction.None;
                        try
                        {
                            action = enabledHook.OnLocalPacket(packet, packetSource);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, $"An exception was thrown during the call to OnLocalPacket. Type = {enabledHook.GetType()}");
                        }
                        if (action == PacketContinueAction.Skip)
                        {
                            result = true;
                            break;
                        }
                        else if (action == PacketContinueAction.NoSend)
                        {
                            result = true;
                        }
                    }
                }
                else if (source == Source.Remote)
                {
                    foreach (var enabledHook in featureCollections.SortedPacketHandlersFromRemote)
                    {
                        PacketContinueAction action = PacketContinueAction.None;
                        try
                        {
                            action = enabledHook.OnRemotePacket(packet, packetSource);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, $"An exception was thrown during the call to OnRemotePacket. Type = {enabledHook.GetType()}");
                        }
                        if (action == PacketContinueAction.Skip)
                        {
                            result = true;
                            break;
                        }
                        else if (action == PacketContinueAction.NoSend)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        class LocalSocketWorker : IDisposable
        {
            private static Logger log = LogManager.GetCurrentClassLogger();
            private WarcraftIIISocket localSocket;
            private bool isDisposed;
            private ConnectorProxyService connectorProxyService;
            private System.Threading.Thread readerThread;
            private System.Threading.Thread senderThread;
            private System.Threading.ManualResetEvent readerPauseEvent = new System.Threading.ManualResetEvent(true);
            private System.Threading.ManualResetEvent senderPauseEvent = new System.Threading.ManualResetEvent(true);
            /// <summary>
            /// An empty handler is attached from the start, so Invoke never hits a null delegate
            /// even when nobody has subscribed.
            /// </summary>
            private event HandledException _exception = e => { };

            public bool Connected => localSocket.Connected;

            public event HandledException Exception
            {
                add => _exception += value;
                remove => _exception -= value;
            }

            public LocalSocketWorker(WarcraftIIISocket localSocket, ConnectorProxyService connectorProxyService)
            {
                this.localSocket = localSocket;
                this.connectorProxyService = connectorProxyService;
                // The read timeout is 15 minutes, which is 900000 ms. A local client silent for
                // that long makes ReadPacket fail and ends the reader.
                localSocket.ReceiveTimeout = (int)(TimeSpan.FromMinutes(15).TotalMilliseconds);
                readerThread = CreateLocalSocketReaderThread();
                readerThread.Name = $"Local-Reader-{connectorProxyService.GameUid}";
                senderThread = CreateLocalSocketSenderThread();
                senderThread.Name = $"Local-Sender-{connectorProxyService.GameUid}";
                isDisposed = false;
            }

            public void Start()
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(LocalSocketWorker).ToString());
                }
                log.Trace("Local socket worker started");
                readerThread.Start();
                senderThread.Start();
            }

            public void Stop()
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(LocalSocketWorker).ToString());
                }
                log.Trace("Local socket worker stopped");
                readerThread.Interrupt();
                senderThread.Interrupt();
            }

            private System.Threading.Thread CreateLocalSocketSenderThread()
            {
                return new System.Threading.Thread(() =>
                {
                    NLog.ScopeContext.PushProperty("gameUid", connectorProxyService.GameUid);
                    try
                    {
                        while (true)
                        {
                            // This blocks until a packet arrives. With an infinite timeout,
                            // TryTake ends only through a result, a thread interrupt, or the
                            // collection being disposed. The last two land in the catch below.
                            if (connectorProxyService.packetsToLocalSocket.TryTake(out PacketInfo info, System.Threading.Timeout.Infinite))
                            {
                                if (connectorProxyService.ProcessIncomingPacket(Source.Remote, HandlerType.PreSend, info.Packet, info.Source) == false)
                                {
                                    // Only packets with the W3Gs header constant are written to
                                    // the local client. Any other packet is consumed by the
                                    // handlers and never sent.
                                    if (info.Packet.HeaderConstant == HeaderConstants.W3Gs)
                                    {
                                        SendToSocket(info.Packet);
                                    }
                                }
                            }
                            // This gate lets PauseSender stop the loop between packets. The packet
                            // just taken has already been handled by that point.
                            senderPauseEvent.WaitOne();
                        }
                    }
                    catch (Exception e)
                    {
                        // Once Dispose has set isDisposed, the interrupt or closed socket it
                        // caused is expected. The exception is then swallowed so that
                        // ProcessDisconnect is not triggered a second time.
                        if (!isDisposed)
                        {
                            log.Warn(e, $"Uncaught when trying to send to socket");

                            _exception.Invoke(e);
                        }
                    }
                });
            }

            private System.Threading.Thread CreateLocalSocketReaderThread()
            {
                return new System.Threading.Thread(() =>
                {
                    NLog.ScopeContext.PushProperty("gameUid", connectorProxyService.GameUid);
                    try
                    {
                        while (true)
                        {
                            // ReadPacket returning null is treated as the peer closing the
                            // connection.
                            var packet = localSocket.ReadPacket();

                            if (packet != null)
                            {
                                if (connectorProxyService.ProcessIncomingPacket(Source.Local, HandlerType.PreQueue, packet, typeof(WarcraftIIIPacket)) == false)
                                {
                                    // The packet is tagged with typeof(WarcraftIIISocket) as its
                                    // source. This lets handlers tell packets relayed from a
                                    // socket apart from ones that features queue themselves.
                                    connectorProxyService.QueueRemoteSocketPacket(packet, typeof(WarcraftIIISocket));
                                }

                                // The leave request is forwarded first, and the reader ends
                                // only once the remote sender has handled it. That way the remote
                                // server receives it, and features see it, before the local side
                                // is reported as disconnected.
                                if (packet.HeaderConstant == HeaderConstants.W3Gs)
                                {
                                    if (packet.IsType(W3GsTypes.LeaveGame))
                                    {
                                        connectorProxyService.WaitRemoteSocketPackets();
                                        throw new ClientLeaveException("Client request disconnect");
                                    }
                                }
                            }
                            else
                            {
                                throw new System.IO.EndOfStreamException("Socket closed");
                            }
                            readerPauseEvent.WaitOne();
                        }
                    }
                    catch (Exception e)
                    {
                        if (!isDisposed)
                        {
                            // A client leave is an expected end, so it is not logged as a warning.
                            // It still raises Exception, so the normal disconnect path runs.
                            if (!(e is ClientLeaveException))
                            {
                                log.Warn(e, $"Uncaught when trying to read a socket");
                            }
                            _exception.Invoke(e);
                        }
                    }
                });
            }

            public void SendToSocket(WarcraftIIIPacket packet)
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(LocalSocketWorker).ToString());
                }
                localSocket.WritePacket(packet);
            }

            public void PauseReader()
            {
                log.Trace("Local socket worker reader paused");
                readerPauseEvent.Reset();
            }

            public void PauseSender()
            {
                log.Trace("Local socket worker sender paused");
                senderPauseEvent.Reset();
            }

            public void UnpauseReader()
            {
                log.Trace("Local socket worker reader unpaused");
                readerPauseEvent.Set();
            }

            public void UnpauseSender()
            {
                log.Trace("Remote socket worker reader unpaused");
                senderPauseEvent.Set();
            }

            public void Pause()
            {
                PauseReader();
                PauseSender();
            }

            public void Unpause()
            {
                UnpauseReader();
                UnpauseSender();
            }

            public void Close() => localSocket.Close();

            public void Dispose()
            {
                if (isDisposed)
                {
                    return;
                }
                // The flag is set before the threads are interrupted and the socket and pause
                // events are disposed. This way the worker catch blocks see the disposal and stay
                // quiet.
                isDisposed = true;
                // A worker thread that disposes its own worker (through a disconnect) is not
                // interrupted: the pending interrupt would break its next lock wait in Dispose.
                if (readerThread != System.Threading.Thread.CurrentThread) readerThread?.Interrupt();
                if (senderThread != System.Threading.Thread.CurrentThread) senderThread?.Interrupt();
                localSocket?.Dispose();
                readerPauseEvent?.Dispose();
                senderPauseEvent?.Dispose();
            }
        }

        class RemoteSocketWorker : IDisposable
        {
            private static Logger log = LogManager.GetCurrentClassLogger();
            private WarcraftIIISocket remoteSocket;
            private ConnectorProxyService connectorProxyService;
            private bool isDisposed;
            private System.Threading.Thread readerThread;
            private System.Threading.Thread senderThread;
            private System.Threading.ManualResetEvent readerPauseEvent = new System.Threading.ManualResetEvent(true);
            private System.Threading.ManualResetEvent senderPauseEvent = new System.Threading.ManualResetEvent(true);
            private event HandledException _exception = e => { };

            public event HandledException Exception
            {
                add => _exception += value;
                remove => _exception -= value;
            }

            public bool Connected => remoteSocket.Connected;

            public RemoteSocketWorker(WarcraftIIISocket remoteSocket, ConnectorProxyService connectorProxyService)
            {
                this.remoteSocket = remoteSocket;
                this.connectorProxyService = connectorProxyService;
                readerThread = CreateRemoteSocketReaderThread();
                readerThread.Name = $"Remote-Reader-{connectorProxyService.GameUid}";
                senderThread = CreateRemoteSocketSenderThread();
                senderThread.Name = $"Remote-Sender-{connectorProxyService.GameUid}";
                isDisposed = false;
            }

            public void Start()
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(RemoteSocketWorker).ToString());
                }
                readerThread.Start();
                senderThread.Start();
            }

            public void Stop()
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(typeof(RemoteSocketWorker).ToString());
                }
                readerThread.Interrupt();
                senderThread.Interrupt();
            }

            private System.Threading.Thread CreateRemoteSocketSenderThread()
            {
                return new System.Threading.Thread(() =>
                {
                    NLog.ScopeContext.PushProperty("gameUid", connectorProxyService.GameUid);
                    try
                    {
                        while (true)
                        {
                            // Unlike the local sender, this loop has an else branch that closes
                            // the socket when TryTake returns false.
                            if (connectorProxyService.packetsToRemoteSocket.TryTake(out PacketInfo info, System.Threading.Timeout.Infinite))
                            {
                                try
                                {
                                    if (connectorProxyService.ProcessIncomingPacket(Source.Local, HandlerType.PreSend, info.Packet, info.Source) == false)
                                    {
                                        // Unlike the local sender, every packet that passes the
                                        // handlers is written to the remote socket, whatever its
                                        // header.
                                        SendToSocket(info.Packet);
                                    }
                                }
                                finally
                                {
                                    System.Threading.Interlocked.Decrement(ref connectorProxyService.remotePacketsPending);
                                }
                            }
                            else
                            {
                                Close();
                            }
                            senderPauseEvent.WaitOne();
                        }
                    }
                    catch (Exception e)
                    {
                        if (!isDisposed)
                        {
                            log.Warn(e, $"Uncaught when trying to send to socket");

                            _exception.Invoke(e);
                        }
                    }
                });
            }

            private System.Threading.Thread CreateRemoteSocketReaderThread()
            {
                return new System.Threading.Thread(() =>
                {
                    NLog.ScopeContext.PushProperty("gameUid", connectorProxyService.GameUid);
                    try
                    {
                        while (true)
                        {
                            var packet = remoteSocket.ReadPacket();

                            if (packet != null)
                            {
                                // Remote packets pass the remote PreQueue handlers before they are
                                // queued toward the local client. Dropped packets never reach that
                                // queue.
                                if (connectorProxyService.ProcessIncomingPacket(Source.Remote, HandlerType.PreQueue, packet, typeof(WarcraftIIIPacket)) == false)
                                {
                                    connectorProxyService.QueueLocalSocketPacket(packet, typeof(WarcraftIIISocket));
                                }
                            }
                            else
                            {
                                throw new System.IO.EndOfStreamException("Socket closed");
                            }
                            readerPauseEvent.WaitOne();
                        }
                    }
                    catch (Exception e)
                    {
                        if (!isDisposed)
                        {
                            log.Warn(e, $"Uncaught when trying to read a socket");

                            _exception.Invoke(e);
                        }
                    }
                });
            }

            public void SendToSocket(WarcraftIIIPacket packet)
            {
                remoteSocket.WritePacket(packet);
            }

            public void PauseReader()
            {
                log.Trace("Local socket worker reader paused");
                readerPauseEvent.Reset();
            }

            public void PauseSender()
            {
                log.Trace("Local socket worker sender paused");
                senderPauseEvent.Reset();
            }

            public void UnpauseReader()
            {
                log.Trace("Local socket worker reader unpaused");
                readerPauseEvent.Set();
            }

            public void UnpauseSender()
            {
                log.Trace("Remote socket worker reader unpaused");
                senderPauseEvent.Set();
            }

            public void Pause()
            {
                PauseReader();
                PauseSender();
            }

            public void Unpause()
            {
                UnpauseReader();
                UnpauseSender();
            }

            public void Close() => remoteSocket.Close();

            public void Dispose()
            {
                if (isDisposed)
                {
                    return;
                }
                isDisposed = true;
                if (readerThread != System.Threading.Thread.CurrentThread) readerThread?.Interrupt();
                if (senderThread != System.Threading.Thread.CurrentThread) senderThread?.Interrupt();
                // The pause events are disposed after the threads are interrupted. A thread still
                // inside WaitOne at that moment ends in the catch with isDisposed already true.
                remoteSocket?.Dispose();
                readerPauseEvent?.Dispose();
                senderPauseEvent?.Dispose();
            }
        }

        /// <summary>
        /// This holds the handler lists in the order they were sorted when EnabledFeatures was
        /// assigned.
        /// </summary>
        class FeatureCollections
        {
            List<IPacketHandler> sortedPacketHandlersFromLocal;
            List<IPacketHandler> sortedPacketHandlersFromRemote;
            List<IPrePacketHandler> sortedPrePacketHandlersFromLocal;
            List<IPrePacketHandler> sortedPrePacketHandlersFromRemote;
            List<IDisconnectHook> sortedDisconnectHooks;
            public List<IPacketHandler> SortedPacketHandlersFromLocal { get => sortedPacketHandlersFromLocal; set => sortedPacketHandlersFromLocal = value; }
            public List<IPacketHandler> SortedPacketHandlersFromRemote { get => sortedPacketHandlersFromRemote; set => sortedPacketHandlersFromRemote = value; }
            public List<IPrePacketHandler> SortedPrePacketHandlersFromLocal { get => sortedPrePacketHandlersFromLocal; set => sortedPrePacketHandlersFromLocal = value; }
            public List<IPrePacketHandler> SortedPrePacketHandlersFromRemote { get => sortedPrePacketHandlersFromRemote; set => sortedPrePacketHandlersFromRemote = value; }
            public List<IDisconnectHook> SortedDisconnectHooks { get => sortedDisconnectHooks; set => sortedDisconnectHooks = value; }
        }
    }
}
