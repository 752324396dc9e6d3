/*
 * Keeps the registered remote games in a map keyed by GameId and advertises them: UDP games by a
 * broadcast every two seconds plus one at registration, mDNS games by one ServiceDiscovery each on
 * a lazily started MulticastService. An accept loop hands each local game client to JoinClient,
 * which finds the game from the keys in its join request, connects to the remote server directly
 * or via SOCKS5, replays the join with the remote keys and, on SLOTINFOJOIN, wraps both sockets in
 * a ConnectorProxyService kept in the connections set until RemoveConnection. Dispose cancels the
 * shared token and tears all of this down.
 */
using AlveTo.Connector.Exceprions;
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Lan;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using DeviceId;
using Makaretu.Dns;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Connector
{
    /// <summary>
    /// Shows registered remote games to the local game client as LAN games (UDP broadcast or mDNS),
    /// accepts the client's join on Settings.HostPort, joins the remote server for it and proxies
    /// the connection with the enabled features.
    /// </summary>
    public class Connector : IDisposable
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registered games by GameId; RegisterGame draws new random keys until TryAdd finds the id
        /// free.
        /// </summary>
        private readonly ConcurrentDictionary<ulong, LanGame> games = new ConcurrentDictionary<ulong, LanGame>();
        /// <summary>
        /// Live proxies kept as a concurrent set; the byte value is unused.
        /// </summary>
        private readonly ConcurrentDictionary<ConnectorProxyService, byte> connections = new ConcurrentDictionary<ConnectorProxyService, byte>();
        /// <summary>
        /// Cancelled first in Dispose; stops the accept loop and any remote connect in progress.
        /// </summary>
        private readonly CancellationTokenSource disposeTokenSource = new CancellationTokenSource();
        private readonly TcpListener listener;
        /// <summary>
        /// EnableBroadcast is needed to send to the broadcast address.
        /// </summary>
        private readonly UdpClient udpClient = new UdpClient { EnableBroadcast = true };
        private readonly Timer udpTimer;
        /// <summary>
        /// Guards multicastService and serviceDiscoveries, which are plain, non-concurrent fields.
        /// </summary>
        private readonly object mdnsLock = new object();
        private MulticastService multicastService;
        // Each mDNS game has a responder of its own on the one multicast service: Unadvertise drops
        // the service's PTR entries of its responder's whole catalog, which holds that game alone.
        private readonly Dictionary<MdnsLanGame, ServiceDiscovery> serviceDiscoveries = new Dictionary<MdnsLanGame, ServiceDiscovery>();

        public Settings Settings { get; set; }

        public List<IFeatureFactory> EnabledFeatures { get; } = new List<IFeatureFactory>();

        /// <summary>
        /// Game versions whose UDP adverts are sent; null sends every UDP game.
        /// </summary>
        public List<string> EnabledUdpVersions { get; set; }

        /// <summary>
        /// Where UDP adverts go: the game client listens for them on UDP 6112.
        /// </summary>
        public IPEndPoint BroadcastEndPoint { get; set; } = new IPEndPoint(IPAddress.Broadcast, 6112);

        /// <summary>
        /// Picks the network interfaces the mDNS adverts use; null uses every interface that is up.
        /// </summary>
        public Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>> MdnsInterfaceFilter { get; set; }

        internal IEnumerable<ServiceDiscovery> ServiceDiscoveries => serviceDiscoveries.Values;

        public event RegisteredGameStateChangeDelegate RegisteredGameStateChanged;

        public event ConnectionStateChangeDelegate ConnectionStateChanged;

        public Connector(Settings settings)
        {
            Settings = settings;
            listener = new TcpListener(IPAddress.Any, settings.HostPort);
            listener.Start();
            // With HostPort 0 the system picks the port; adverts name the one actually bound.
            HostPort = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            // The accept loop runs in the background until Dispose cancels it.
            Task.Run(AcceptClients);
            // First broadcast at once, then every two seconds.
            udpTimer = new Timer(_ => BroadcastUdpGames(), null, TimeSpan.Zero, TimeSpan.FromSeconds(2));
            log.Info($"Connector listens on port {HostPort}");
        }

        /// <summary>
        /// The TCP port the local game client joins.
        /// </summary>
        public ushort HostPort { get; }

        public static Assembly GetAssembly()
        {
            return typeof(Connector).Assembly;
        }

        public LanGame[] GetGames()
        {
            return games.Values.ToArray();
        }

        public ConnectorProxyService[] GetConnections()
        {
            return connections.Keys.ToArray();
        }

        public LanGame RegisterGame(IncomingConnectorGame game)
        {
            // Refuses a game whose remote host, port, host counter and entry key all match a
            // registered one; a game differing in any of the four is accepted.
            if (games.Values.Any(g => g.RemoteHost == game.RemoteHost && g.RemotePort == game.RemotePort &&
                                      g.RemoteHostCounter == game.HostCounter && g.RemoteEntryKey == game.EntryKey))
            {
                throw new GameDuplicateException($"Game {game.GameName} is already registered");
            }
            LanGame lanGame;
            do
            {
                // Both random values lie in 1 to uint.MaxValue - 1, never zero; a GameId collision
                // just draws again.
                lanGame = LanGame.Create(game, (uint)Random.Shared.NextInt64(1, uint.MaxValue), (uint)Random.Shared.NextInt64(1, uint.MaxValue), HostPort);
            } while (!games.TryAdd(lanGame.GameId, lanGame));

            if (lanGame is MdnsLanGame mdnsLanGame)
            {
                lock (mdnsLock)
                {
                    // The multicast service starts with the first mDNS game and is kept until
                    // Dispose, even after every mDNS game is unregistered.
                    if (multicastService == null)
                    {
                        multicastService = new MulticastService(MdnsInterfaceFilter);
                        multicastService.Start();
                    }
                    var serviceDiscovery = new ServiceDiscovery(multicastService);
                    serviceDiscoveries.Add(mdnsLanGame, serviceDiscovery);
                    // Advertise makes the profile answer queries; Announce also sends it out
                    // unasked, so clients see the game at once.
                    serviceDiscovery.Advertise(mdnsLanGame.ServiceProfile);
                    serviceDiscovery.Announce(mdnsLanGame.ServiceProfile);
                }
            }
            else
            {
                // Sent once right away so the game shows up without waiting for the next timer
                // tick.
                SendUdpGame((UdpLanGame)lanGame);
            }
            log.Info($"Game {lanGame.GameName} ({lanGame.GameVersion}) registered as {lanGame.GameId}");
            RegisteredGameStateChanged?.Invoke(lanGame, LanGameState.Registered);
            return lanGame;
        }

        public LanGame UnregisterGame(ulong gameId)
        {
            // Unknown or already removed ids return null and raise no event.
            if (!games.TryRemove(gameId, out var lanGame))
            {
                return null;
            }
            if (lanGame is MdnsLanGame mdnsLanGame)
            {
                lock (mdnsLock)
                {
                    // If Dispose has already cleared the map, the game is just removed with no
                    // unadvertise.
                    if (serviceDiscoveries.Remove(mdnsLanGame, out var serviceDiscovery))
                    {
                        serviceDiscovery.Unadvertise(mdnsLanGame.ServiceProfile);
                        serviceDiscovery.Dispose();
                    }
                }
            }
            log.Info($"Game {lanGame.GameName} unregistered");
            RegisteredGameStateChanged?.Invoke(lanGame, LanGameState.Unregistered);
            return lanGame;
        }

        /// <summary>
        /// A null proxy when HttpRequestsViaSocks is off, else a socks5 proxy.
        /// </summary>
        public IWebProxy GetWebProxy()
        {
            return GetWebProxy(Settings?.SocksOptions);
        }

        /// <summary>
        /// The HTTP proxy uses the same SOCKS5 host and port as game connections; credentials are
        /// set only for a non-empty username.
        /// </summary>
        internal static IWebProxy GetWebProxy(SocksOptions socksOptions)
        {
            if (socksOptions == null || !socksOptions.HttpRequestsViaSocks)
            {
                return null;
            }
            var proxy = new WebProxy($"socks5://{socksOptions.SocksHost}:{socksOptions.SocksPort}");
            if (!string.IsNullOrEmpty(socksOptions.SocksUsername))
            {
                proxy.Credentials = new NetworkCredential(socksOptions.SocksUsername, socksOptions.SocksPassword);
            }
            return proxy;
        }

        internal void RemoveConnection(ConnectorProxyService connectorProxyService)
        {
            // Only the call that actually removes the proxy raises Disposed, so repeated calls
            // raise it once.
            if (connections.TryRemove(connectorProxyService, out _))
            {
                ConnectionStateChanged?.Invoke(connectorProxyService, ConnectionState.Disposed);
            }
        }

        private void BroadcastUdpGames()
        {
            foreach (var lanGame in games.Values.OfType<UdpLanGame>())
            {
                SendUdpGame(lanGame);
            }
        }

        private void SendUdpGame(UdpLanGame lanGame)
        {
            // Read once so a concurrent set can't change the list between the null check and
            // Contains.
            var versions = EnabledUdpVersions;
            if (versions != null && !versions.Contains(lanGame.GameVersion))
            {
                return;
            }
            try
            {
                // Send failures, including the client being disposed while a timer tick runs, are
                // logged at Debug and the game is tried again next tick.
                udpClient.Send(lanGame.UdpMessage, lanGame.UdpMessage.Length, BroadcastEndPoint);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                log.Debug(e, "UDP advert not sent");
            }
        }

        private async Task AcceptClients()
        {
            // Cancellation by Dispose ends the loop with a Trace entry; any other failure stops
            // accepting and is logged as an error.
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync(disposeTokenSource.Token);
                    // Each client is handled on its own task so a slow handshake never holds up
                    // the next accept.
                    _ = Task.Run(() => JoinClient(client));
                }
            }
            catch (Exception e) when (disposeTokenSource.IsCancellationRequested)
            {
                log.Trace(e, "Listener stopped");
            }
            catch (Exception e)
            {
                log.Error(e, "Listener failed");
            }
        }

        /// <summary>
        /// The join handshake: the client's join request (with the local keys) picks the game, the
        /// remote server gets the init packet and the request with its own keys, and its
        /// SLOTINFOJOIN starts the proxy while a REJECTJOIN goes back to the client.
        /// </summary>
        private async Task JoinClient(TcpClient client)
        {
            var localSocket = new WarcraftIIISocket(client);
            WarcraftIIISocket remoteSocket = null;
            try
            {
                // Limits the wait for the join request to 15 s.
                localSocket.ReceiveTimeout = 15_000;
                var packet = localSocket.ReadPacket();
                // A null packet or anything but a W3GS REQJOIN ends the join.
                if (packet == null || packet.HeaderConstant != HeaderConstants.W3Gs || !packet.IsType(W3GsTypes.ReqJoin))
                {
                    throw new InvalidOperationException("The client sent no join request");
                }
                var reqJoin = new W3gsReqJoin();
                reqJoin.Parse(packet.Paylaod);
                // The client joins with the local host counter and entry key, which together give
                // the GameId of the advertised game.
                if (!games.TryGetValue(LanGame.ToGameId(reqJoin.HostCounter, reqJoin.EntryKey), out var lanGame))
                {
                    log.Info($"Join of {reqJoin.PlayerName} to an unknown game refused");
                    // Reason 0x0A: the game has started (or is gone).
                    localSocket.WritePacket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.RejectJoin, BitConverter.GetBytes(10u)));
                    localSocket.Dispose();
                    return;
                }

                // ConnectRemote gives up after 15 s; after that the server has 30 s per reply
                // during the handshake.
                remoteSocket = new WarcraftIIISocket(await ConnectRemote(lanGame));
                remoteSocket.ReceiveTimeout = 30_000;
                // The init packet goes before the join request; EnabledFeatures becomes a bit mask
                // by ORing each factory's FeatureFlag, so flags 1 and 4 give 5.
                remoteSocket.WritePacket(new SyroNiaInit
                {
                    JwtToken = lanGame.Token ?? "",
                    UserAgent = $"C# connector {GetAssembly().GetName().Version}",
                    ClientIdValue1 = new DeviceIdBuilder().AddMachineName().AddUserName().ToString(),
                    ClientIdValue2 = new DeviceIdBuilder().AddMacAddress(true, true).ToString(),
                    ClientIdValue3 = new DeviceIdBuilder().AddOsVersion().ToString(),
                    IsVm = IsVirtualMachine(),
                    EnabledFeatures = EnabledFeatures.Aggregate(0u, (mask, f) => mask | f.FeatureFlag)
                }.ToPacket());
                // The server knows the game by its own counter and key, so the local ones are
                // swapped out before the request is forwarded.
                reqJoin.HostCounter = lanGame.RemoteHostCounter;
                reqJoin.EntryKey = lanGame.RemoteEntryKey;
                remoteSocket.WritePacket(reqJoin.ToPacket());

                var reply = remoteSocket.ReadPacket();
                // A REJECTJOIN is passed to the client unchanged and both sockets are closed; no
                // proxy is made.
                if (reply != null && reply.HeaderConstant == HeaderConstants.W3Gs && reply.IsType(W3GsTypes.RejectJoin))
                {
                    log.Info($"Server rejected the join of {reqJoin.PlayerName}");
                    localSocket.WritePacket(reply);
                    remoteSocket.Dispose();
                    localSocket.Dispose();
                    return;
                }
                if (reply == null || reply.HeaderConstant != HeaderConstants.W3Gs || !reply.IsType(W3GsTypes.SlotInfoJoin))
                {
                    throw new InvalidOperationException("The server answered the join with no SLOTINFOJOIN");
                }
                var slotInfoJoin = new W3gsSlotInfoJoin();
                slotInfoJoin.Parse(reply.Paylaod);
                // The reply is forwarded as received; it is parsed only to build LobbyState and
                // log the player id.
                localSocket.WritePacket(reply);
                // The 30 s limit served the handshake; the proxy gets the remote socket with
                // timeout 0.
                remoteSocket.ReceiveTimeout = 0;

                var proxy = new ConnectorProxyService(this, localSocket, remoteSocket, lanGame);
                // LobbyState comes first: features read it while they are created.
                proxy.LobbyState = new LobbyState(proxy, slotInfoJoin, reqJoin);
                var features = new List<IFeature> { proxy.LobbyState };
                // Factories may return null to leave a feature out of this connection.
                features.AddRange(EnabledFeatures.Select(f => f.CreateFeature(proxy)).Where(f => f != null));
                proxy.EnabledFeatures = features;
                // Added before Start, so from then on the proxy is listed by GetConnections and
                // can be dropped by RemoveConnection.
                connections.TryAdd(proxy, 0);
                ConnectionStateChanged?.Invoke(proxy, ConnectionState.Created);
                proxy.Start();
                log.Info($"{reqJoin.PlayerName} joined {lanGame.GameName} as player {slotInfoJoin.PlayerId}");
            }
            catch (Exception e)
            {
                // Any failure closes both sockets; the client gets no reject packet on this path.
                log.Warn(e, "Join failed");
                remoteSocket?.Dispose();
                localSocket.Dispose();
            }
        }

        /// <summary>
        /// Whether this machine is a virtual machine, told by the maker and product name of its
        /// system: from the registry on Windows, elsewhere from /sys/class/dmi/id.
        /// </summary>
        private static bool IsVirtualMachine()
        {
            string system;
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    // A missing BIOS key leaves both values empty, which matches no name.
                    using var bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS");
                    system = $"{bios?.GetValue("SystemManufacturer")} {bios?.GetValue("SystemProductName")}";
                }
                else
                {
                    // Reading the DMI files can fail without permission or where they don't exist;
                    // those errors count as not virtual.
                    system = File.ReadAllText("/sys/class/dmi/id/sys_vendor") + " " + File.ReadAllText("/sys/class/dmi/id/product_name");
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
                log.Debug(e, "The system's maker is unknown");
                return false;
            }
            // Case-insensitive substring test, so "QEMU Standard PC" matches "QEMU".
            return new[] { "VMware", "VirtualBox", "QEMU", "KVM", "Xen", "Virtual Machine", "Parallels", "Bochs" }
                .Any(name => system.Contains(name, StringComparison.OrdinalIgnoreCase));
        }

        private async Task<TcpClient> ConnectRemote(LanGame lanGame)
        {
            var socks = Settings.SocksOptions;
            // Linked to the dispose token, so either Dispose or the 15 s limit cancels the
            // connect.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(disposeTokenSource.Token);
            timeout.CancelAfter(TimeSpan.FromSeconds(15));
            if (socks != null && socks.BotConnectViaSocks)
            {
                return await new InitializationSocksService(this, socks.SocksHost, socks.SocksPort)
                    .ConnectBySocks(lanGame.RemoteHost, lanGame.RemotePort, timeout.Token);
            }
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(lanGame.RemoteHost, lanGame.RemotePort, timeout.Token);
                return client;
            }
            catch
            {
                // A failed connect disposes the half-made client before rethrowing.
                client.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Cancelling first lets the accept loop treat the stopped listener as a normal end.
            disposeTokenSource.Cancel();
            listener.Stop();
            udpTimer.Dispose();
            udpClient.Dispose();
            lock (mdnsLock)
            {
                if (multicastService != null)
                {
                    // Each game's discovery is unadvertised and disposed before the shared
                    // multicast service stops.
                    foreach (var (lanGame, serviceDiscovery) in serviceDiscoveries)
                    {
                        serviceDiscovery.Unadvertise(lanGame.ServiceProfile);
                        serviceDiscovery.Dispose();
                    }
                    serviceDiscoveries.Clear();
                    multicastService.Stop();
                    multicastService = null;
                }
            }
            // Disposes every proxy in the snapshot array that GetConnections returns.
            foreach (var connection in GetConnections())
            {
                connection.Dispose();
            }
        }
    }
}
