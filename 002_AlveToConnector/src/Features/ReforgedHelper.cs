/*
 * Sends chat identity packets to the local client once the client reports a Reforged lobby. On the
 * first ReforgedLobbyState packet from the local side, it sends these packets for the local player
 * and every known player. From then on it does the same for each newly announced remote player.
 * While enabled it also drops local chat that the sender addresses to itself.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using System;

namespace AlveTo.Connector.Features
{
    public class ReforgedHelperFactory : IFeatureFactory
    {
        public uint FeatureFlag => 0x00000000;

        public IFeature CreateFeature(ConnectorProxyService connectorProxy)
        {
            return new ReforgedHelper(connectorProxy);
        }
    }

    public class ReforgedHelper : IFeature, IPacketHandler
    {
        private ConnectorProxyService connectorProxy;
        private bool enabled;
        public int Order => 20;
        public int OrderFromLocal => 0;
        public int OrderFromRemote => 10;

        public ReforgedHelper(ConnectorProxyService connectorProxy)
        {
            this.connectorProxy = connectorProxy;
        }

        public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
        {
            // The enabled check makes this initial burst happen only once per feature instance.
            if (!enabled && packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.ReforgedLobbyState))
            {
                enabled = true;
                this.SendPacketsForChat(connectorProxy.LobbyState.PlayerId, connectorProxy.LobbyState.PlayerName, "p001");

                foreach (var player in connectorProxy.LobbyState.Players)
                {
                    this.SendPacketsForChat(player.Value.PlayerId, player.Value.Nickname, "p001");
                };
            }

            if (enabled && packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.ChatToHost))
            {
                var chatCannel = new W3gsChatToHost();
                chatCannel.Parse(packet.Paylaod);
                // A message whose first recipient is the sender is returned as Skip; the
                // empty-list check comes first so the index cannot fail.
                if (chatCannel.ToPlayerIds.Length != 0 && chatCannel.FromPlayerId == chatCannel.ToPlayerIds[0])
                {
                    return PacketContinueAction.Skip;
                }
            }

            return PacketContinueAction.None;
        }

        public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
        {
            // Players announced after enabling get the same packets as those in the initial burst.
            if (enabled && packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.PlayerInfo))
            {
                W3gsPlayerInfo playerInfo = new W3gsPlayerInfo();
                playerInfo.Parse(packet.Paylaod);
                this.SendPacketsForChat(playerInfo.PlayerId, playerInfo.Nickname, "p001");
            }

            return PacketContinueAction.None;
        }

        private void SendPacketsForChat(byte playerId, string nickname, string avatar)
        {
            // Each player gets two chat-channel packets: a fixed sub-packet ending in the player
            // id, then a PlayerData record with avatar, nickname and id.
            var channel = new W3gsChatCannel()
            {
                SubPacket = new byte[] { 0x04, 0x02, 0x00, 0x00, 0x00, 0x08, playerId }
            };
            connectorProxy.SendToLocalSocket(channel.ToPacket());
            connectorProxy.SendToLocalSocket(new W3gsChatCannel()
            {
                SubPacket = new PlayerData()
                {
                    AvatarId = avatar,
                    NickName = nickname,
                    PlayerId = playerId
                }
            }.ToPacket());
        }
    }
}
