/*
 * Holds one 32-bit reject reason, sent as four little-endian bytes and read back the same way.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class GpssReject : IBinaryStructure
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
            var reader = new BinaryReader(new MemoryStream(data));
            // Any bytes after the first four are ignored; fewer than four make ReadUInt32 throw
            // EndOfStreamException.
            Reason = reader.ReadUInt32();
        }
    }
}
