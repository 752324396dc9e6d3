namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Runs before the IPacketHandler stage, with its own order for each direction.
    /// </summary>
    internal interface IPrePacketHandler
    {
        public int OrderFromPreLocal { get; }

        public int OrderFromPreRemote { get; }

        public PacketContinueAction
            OnPreLocalPacket(
                AlveTo.Connector.Models.WarcraftIIIPacket packet, System.Type source);

        public PacketContinueAction
            OnPreRemotePacket(
                AlveTo.Connector.Models.WarcraftIIIPacket packet, System.Type source);
    }
}
