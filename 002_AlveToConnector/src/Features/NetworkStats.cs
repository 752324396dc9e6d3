/*
 * Declares a network statistics feature whose handlers let every local and remote packet pass with
 * no action, plus a factory for it with a zero feature flag.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System;

namespace AlveTo.Connector.Features
{
    public class NetworkStatsFactory : IFeatureFactory
    {
        public uint FeatureFlag => 0x00000000;

        public IFeature CreateFeature(ConnectorProxyService connectorProxy)
        {
            // The factory returns null, so it never yields a NetworkStats instance.
            return null;
        }
    }

    public class NetworkStats : IFeature, IPacketHandler
    {
        public int Order => 1;
        public int OrderFromLocal => 40;
        public int OrderFromRemote => 50;

        public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
        {
            return PacketContinueAction.None;
        }

        public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
        {
            return PacketContinueAction.None;
        }
    }
}
