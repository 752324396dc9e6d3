/*
 * Sub-packet kinds as byte codes 0x01 to 0x04; zero is unassigned.
 */
namespace AlveTo.Connector.Models.Packets
{
    public enum SubPacketType : byte
    {
        ChatMessage = 0x01,
        SlotCellData = 0x02,
        SlotCellReset = 0x03,
        ForcePlayerName = 0x04
    }
}
