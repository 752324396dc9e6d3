using AlveTo.Connector.Models.Packets;
using System;

namespace AlveTo.Connector.Models.Lan
{
    /// <summary>
    /// A game advertised with one prebuilt broadcast packet.
    /// </summary>
    internal class UdpLanGame : LanGame
    {
        private byte[] _udpMessage;
        public byte[] UdpMessage { get => _udpMessage; }

        public UdpLanGame(IncomingConnectorGame incomingGame, uint localHostCounter, uint localEntryKey, ushort hostPort) : base(incomingGame, localHostCounter, localEntryKey)
        {
            // Shown name is prefixed with the version, e.g. "[1.26] Game"; all slots are shown as
            // open. The uptime is the seconds since the game was created, so it is 0 here.
            var lanData = new W3gsGameInfo()
            {
                MapGameType = incomingGame.MapGameType,
                GameName = "[" + incomingGame.GameVersion + "] " + incomingGame.GameName,
                UpTime = 0,
                SlotsTotal = incomingGame.MaxPlayers,
                SlotsOpen = incomingGame.MaxPlayers,
                HostPort = hostPort,
                HostCounter = localHostCounter,
                EntryKey = localEntryKey,
                MapFlags = incomingGame.MapFlags,
                MapWidth = incomingGame.MapWidth,
                MapHeight = incomingGame.MapHeight,
                MapCrc = incomingGame.MapCrc,
                MapPath = incomingGame.MapPath,
                HostName = incomingGame.HostName,
                ProductId = incomingGame.ProductId,
                Version = incomingGame.VersionPrefix
            };

            this._udpMessage = lanData.ToPacket().Assembly();
        }
    }
}
