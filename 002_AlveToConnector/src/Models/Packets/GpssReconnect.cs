/*
 * Holds a single 32-bit last-packet number, written and read as four little-endian bytes; nothing
 * else is in the body.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class GpssReconnect : IBinaryStructure
    {
        public uint LastPacket { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(LastPacket);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            // Fewer than four bytes of input make ReadUInt32 throw EndOfStreamException.
            LastPacket = reader.ReadUInt32();
        }
    }
}
