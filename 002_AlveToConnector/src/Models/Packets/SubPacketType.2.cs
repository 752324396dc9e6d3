#region

#endregion

namespace AlveTo.Connector.Models.Packets
{
    /// <summary>
    /// Byte codes inside a plugin data packet.
    /// </summary>
    public enum SubPacketType : byte
    {
        ChatMessage = 0x01,
        SlotCellData = 0x02,
        SlotCellReset = 0x03,
        ForcePlayerName = 0x04,
    }
}
