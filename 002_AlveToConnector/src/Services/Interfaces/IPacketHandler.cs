/*
 * Handles packets from local and remote sides, each with its own order value, returning a
 * PacketContinueAction per packet.
 */
using AlveTo.Connector.Models;

namespace AlveTo.Connector.Services.Interfaces
{
    public interface IPacketHandler
    {
        int OrderFromLocal { get; }

        int OrderFromRemote { get; }

        PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, System.Type source);

        PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, System.Type source);
    }
}
