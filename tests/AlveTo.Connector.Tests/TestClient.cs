/*
 * Helpers that act as the local game client. They build the game the connector registers, connect
 * to the connector's host port with a join request, and read packets until one of a wanted type
 * arrives.
 */
using AlveTo.Connector;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System.Net;
using System.Net.Sockets;

namespace AlveTo.Connector.Tests
{
    /// <summary>
    /// Plays the local game client: joins the connector's port with W3GS packets.
    /// </summary>
    static class TestClient
    {
        /// <summary>
        /// Every field except the port, counters, version and broadcast flag is fixed, and the
        /// version goes into both GameName and GameVersion.
        /// </summary>
        public static IncomingConnectorGame Game(int remotePort, uint hostCounter, uint entryKey, string version = "1.26", bool broadcast = true)
        {
            return new IncomingConnectorGame
            {
                Token = "token-1", RemoteHost = "127.0.0.1", RemotePort = (ushort)remotePort, Broadcast = broadcast,
                GameName = "Test game " + version, HostCounter = hostCounter, EntryKey = entryKey,
                MapFlags = new byte[] { 2, 0x48, 6, 0 }, MapGameType = new byte[] { 1, 0, 0, 0 },
                MapWidth = new byte[] { 116, 0 }, MapHeight = new byte[] { 116, 0 }, MapCrc = new byte[] { 1, 2, 3, 4 },
                MapPath = "Maps\\Test.w3x", HostName = "Host", MapFileSha1 = new byte[20], GameVersion = version,
                MaxPlayers = 2, VersionPrefix = new byte[] { 26, 0, 0, 0 }, ProductId = new byte[] { 0x50, 0x58, 0x33, 0x57 },
                Domain = "_w3xp2730"
            };
        }

        public static WarcraftIIISocket Join(Connector connector, uint hostCounter, uint entryKey)
        {
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, connector.HostPort);
            var socket = new WarcraftIIISocket(client) { ReceiveTimeout = 10_000 };
            // The player name Tester sent here and the host name Host from Game are the names the
            // Reforged chat test expects.
            socket.WritePacket(new W3gsReqJoin
            {
                HostCounter = hostCounter, EntryKey = entryKey, ListenPort = 6112, PeerKey = 7, PlayerName = "Tester",
                RequiredSlot = 0, LocalEndPoint = new IPEndPoint(IPAddress.Loopback, 6112)
            }.ToPacket());
            return socket;
        }

        /// <summary>
        /// Skips packets of every other type. A null from ReadPacket ends the loop and is returned
        /// as is, so callers that read Paylaod directly depend on the packet arriving.
        /// </summary>
        public static WarcraftIIIPacket Read(WarcraftIIISocket socket, W3GsTypes type)
        {
            WarcraftIIIPacket packet;
            do
            {
                packet = socket.ReadPacket();
            } while (packet != null && !packet.IsType(type));
            return packet;
        }
    }
}
