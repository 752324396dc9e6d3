/*
 * Encodes one chunk of map data addressed from one player id to another, with its start offset and
 * a CRC of the chunk, and sends it as a W3Gs MapPart packet.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class W3gsMapPart : IBinaryStructure
    {
        public byte ToPid { get; set; }
        public byte FromPid { get; set; }
        public uint StartPosition { get; set; }
        public byte[] Data { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(ToPid);
            writer.Write(FromPid);
            // Four fixed bytes that Parse skips; the header before the data is 1+1+4+4+4 = 14
            // bytes.
            writer.Write(new byte[] {0x01, 0x00, 0x00, 0x00});
            writer.Write(StartPosition);
            var crc = new Crc32();
            crc.Initialize();
            var hash = crc.ComputeHash(Data, 0, Data.Length);
            // The CRC bytes are written in the reverse of the order ComputeHash returns them.
            System.Array.Reverse(hash);
            writer.Write(hash);
            writer.Write(Data);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var ms = new MemoryStream(data);
            var reader = new BinaryReader(ms);
            ToPid = reader.ReadByte();
            FromPid = reader.ReadByte();
            ms.Seek(4, SeekOrigin.Current); //file id
            StartPosition = reader.ReadUInt32();
            ms.Seek(4, SeekOrigin.Current); //crc
            // Everything after the 14-byte header is data, e.g. a 1,038-byte body yields 1,024
            // data bytes; the CRC is skipped, not checked.
            Data = new byte[ms.Length - ms.Position];
            Data = reader.ReadBytes(Data.Length);
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.MapPart, Assembly());
        }
    }
}
