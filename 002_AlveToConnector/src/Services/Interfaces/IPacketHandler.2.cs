using AlveTo.Connector.Models;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Handlers are ordered separately for each direction; the returned action decides what happens
    /// to the packet.
    /// </summary>
    public interface IPacketHandler
    {
        public int OrderFromLocal { get; }

        public int OrderFromRemote { get; }

        public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, System.Type source);
        public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, System.Type source);
    }
}
