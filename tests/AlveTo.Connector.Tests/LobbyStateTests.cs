using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class LobbyStateTests
    {
        internal static void SendPlayerInfo(WarcraftIIISocket remote, byte playerId, string name)
        {
            var sockAddr = new byte[16];
            ScriptedGameServer.Send(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.PlayerInfo, BitConverter.GetBytes(1u),
                new byte[] { playerId }, Encoding.UTF8.GetBytes(name + "\0"), new byte[] { 1, 0 }, sockAddr, sockAddr);
        }

        /// <summary>
        /// Sends a W3GS packet from the server and waits until the client got it, so the
        /// connector's handlers have seen it.
        /// </summary>
        internal static WarcraftIIIPacket Relay(WarcraftIIISocket remote, WarcraftIIISocket client, W3GsTypes type, params byte[][] parts)
        {
            ScriptedGameServer.Send(remote, HeaderConstants.W3Gs, (byte)type, parts);
            return TestClient.Read(client, type);
        }

        [Fact]
        public void ServerPacketsDriveLobbyStateAndCountdownUnregistersGame()
        {
            using var server = new ScriptedGameServer();
            using var connector = new Connector(new Settings { HostPort = 0, MaximizeWindowAfterStart = true });
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            LanGameState? raised = null;
            connector.RegisteredGameStateChanged += (game, state) => raised = state;
            using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            using var remote = server.AcceptJoin();
            TestClient.Read(client, W3GsTypes.PlayerInfo);
            var lobby = Assert.Single(connector.GetConnections()).LobbyState;
            Assert.Equal(("Tester", (byte)2, LobbyStatus.Lobby), (lobby.PlayerName, lobby.PlayerId, lobby.State));

            SendPlayerInfo(remote, 3, "Third");
            var slotInfo = Relay(remote, client, W3GsTypes.SlotInfo, BitConverter.GetBytes((ushort)28), new byte[] { 3 },
                new byte[] { 1, 100, 2, 0, 0, 0, 0x60, 1, 100 }, new byte[] { 2, 100, 2, 0, 1, 1, 0x60, 1, 100 },
                new byte[] { 3, 100, 2, 0, 1, 2, 0x60, 1, 100 });
            Assert.Equal(new byte[] { 1, 3 }, lobby.Players.Keys.OrderBy(k => k));
            Assert.Equal("Third", lobby.Players[3].Nickname);
            Assert.Equal(2, lobby.GetSlotFromPlayerId(3).Colour);
            Assert.Equal(slotInfo.Paylaod, lobby.LastSlotInfo.Paylaod);

            lobby.SendMessageForLocalPlayer("lobby note");
            var chat = new W3gsChatFromHost();
            chat.Parse(TestClient.Read(client, W3GsTypes.ChatFromHost).Paylaod);
            Assert.Equal(("lobby note", (byte)0x10, (byte)2), (chat.Message, chat.Flag, chat.ToPlayerIds.Single()));

            Relay(remote, client, W3GsTypes.PlayerLeaveOthers, new byte[] { 3 }, BitConverter.GetBytes(13));
            Assert.Equal(new byte[] { 1 }, lobby.Players.Keys);

            Relay(remote, client, W3GsTypes.CountdownStart);
            Assert.Equal(LobbyStatus.Loading, lobby.State);
            Assert.Empty(connector.GetGames());
            Assert.Equal(LanGameState.Unregistered, raised);

            Relay(remote, client, W3GsTypes.GameLoadedOthers, new byte[] { 1 });
            Assert.Equal(LobbyStatus.Game, lobby.State);

            Relay(remote, client, W3GsTypes.StartLag, new byte[] { 1, 1 }, BitConverter.GetBytes(500u));
            Assert.Equal(new byte[] { 1 }, lobby.Laggers);
            Relay(remote, client, W3GsTypes.StopLag, new byte[] { 1 }, BitConverter.GetBytes(900u));
            Assert.Empty(lobby.Laggers);

            lobby.SendMessageForLocalPlayer(new string('x', 127));
            chat.Parse(TestClient.Read(client, W3GsTypes.ChatFromHost).Paylaod);
            Assert.Equal(("Long message", (byte)0x20, 3), (chat.Message, chat.Flag, BitConverter.ToInt32(chat.ExtraFlags)));
        }
    }
}
