/*
 * Checks the Reforged helper in three steps. A Reforged lobby-state packet from the client makes
 * the connector send chat data for every player already in the lobby, and a later player's info
 * triggers the same for that player. Chat that the client addresses only to itself is kept from
 * the server.
 */
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System.Text;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class ReforgedHelperTests
    {
        /// <summary>
        /// Expects two ChatChannel packets per player. The second one's length byte is name.Length
        /// + 10, so Tester gives 16, and the char count is used as the UTF-8 byte count, which
        /// holds only for ASCII names.
        /// </summary>
        private static void AssertChatData(WarcraftIIISocket client, byte playerId, string name)
        {
            Assert.Equal(new byte[] { 4, 2, 0, 0, 0, 8, playerId }, TestClient.Read(client, W3GsTypes.ChatChannel).Paylaod);
            Assert.Equal(ScriptedGameServer.Concat(new byte[] { 3, (byte)(name.Length + 10), 0, 0, 0, 8, playerId, 18, (byte)name.Length },
                Encoding.UTF8.GetBytes(name + "\"\u0004p001")), TestClient.Read(client, W3GsTypes.ChatChannel).Paylaod);
        }

        [Fact]
        public void ReforgedLobbyStateGivesClientChatDataForEveryPlayer()
        {
            using var server = new ScriptedGameServer();
            using var connector = new Connector(new Settings { HostPort = 0 });
            connector.EnabledFeatures.Add(new ReforgedHelperFactory());
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            using var remote = server.AcceptJoin();
            TestClient.Read(client, W3GsTypes.PlayerInfo);

            client.WritePacket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.ReforgedLobbyState, new byte[] { 1 }));
            // The joining client's own player 2 comes first, then the host as player 1.
            AssertChatData(client, 2, "Tester");
            AssertChatData(client, 1, "Host");

            LobbyStateTests.SendPlayerInfo(remote, 3, "Third");
            AssertChatData(client, 3, "Third");

            client.WritePacket(new W3gsChatToHost { ToPlayerIds = new byte[] { 2 }, FromPlayerId = 2, Flag = 0x10, Message = "to self" }.ToPacket());
            client.WritePacket(new W3gsChatToHost { ToPlayerIds = new byte[] { 1 }, FromPlayerId = 2, Flag = 0x10, Message = "to host" }.ToPacket());
            var chat = new W3gsChatToHost();
            // The first ChatToHost the server sees carries to host, so the to self message was not
            // passed on ahead of it.
            chat.Parse(ScriptedGameServer.Read(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.ChatToHost).Paylaod);
            Assert.Equal("to host", chat.Message);
        }
    }
}
