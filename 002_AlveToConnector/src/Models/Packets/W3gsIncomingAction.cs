/*
 * Holds one private send interval that no member exposes.
 */
namespace AlveTo.Connector.Models.Packets
{
    public class W3gsIncomingAction
    {
        private ushort _sendInterval;
    }
}
