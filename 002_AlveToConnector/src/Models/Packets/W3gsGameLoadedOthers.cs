/*
 * Carries one player id as the whole one-byte body and sends it as a W3Gs GameLoadedOthers packet.
 */
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsGameLoadedOthers : IBinaryStructure
    {
        public byte PlayerId { get; set; }

        public byte[] Assembly()
        {
            return new[] {PlayerId};
        }

        public void Parse(byte[] data)
        {
            // Only the first byte is read; an empty array throws IndexOutOfRangeException.
            PlayerId = data[0];
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.GameLoadedOthers, Assembly());
        }
    }
}
