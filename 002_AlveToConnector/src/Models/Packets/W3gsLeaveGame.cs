/*
 * Carries one 32-bit leave reason as four little-endian bytes and sends it as a W3Gs LeaveGame
 * packet.
 */
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsLeaveGame : IBinaryStructure
    {
       
        public uint Reason { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Reason);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader =   new BinaryReader(new MemoryStream(data));
            // Bytes past the first four are ignored; a shorter array makes ReadUInt32 throw
            // EndOfStreamException.
            Reason = reader.ReadUInt32();

        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.LeaveGame, Assembly());
        }
    }
}
