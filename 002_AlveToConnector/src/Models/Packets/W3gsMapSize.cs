/*
 * Encodes a size flag and a 32-bit map size behind four fixed leading bytes, nine bytes in all.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class W3gsMapSize : IBinaryStructure
    {
        public byte SizeFlag { get; set; }
        public uint MapSize { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[] {0x01, 0x00, 0x00, 0x00});
            writer.Write(SizeFlag);
            writer.Write(MapSize);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var ms = new MemoryStream(data);
            var reader = new BinaryReader(ms);
            // Skips the four fixed bytes that Assembly writes first, so SizeFlag is read from
            // offset 4 and MapSize from offsets 5 to 8.
            ms.Seek(4, SeekOrigin.Current);
            SizeFlag = reader.ReadByte();
            MapSize = reader.ReadUInt32();
        }
    }
}
