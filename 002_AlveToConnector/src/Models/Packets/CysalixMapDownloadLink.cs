/*
 * Packs a download link as its UTF-8 text plus a closing zero byte, then a little-endian 32-bit
 * expected size, and reads the same layout back.
 */
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;

namespace AlveTo.Connector.Models.Packets
{
    internal class CysalixMapDownloadLink : IBinaryStructure
    {
        public string Url { get; set; }
        public uint ExceptedSize { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            writer.Write(enc.GetBytes(Url));
            writer.Write((byte) 0);
            writer.Write(ExceptedSize);
            return stream.ToArray();
        }

        /// <summary>
        /// Parse reads the fields in the order Assembly writes them, so the string must come before
        /// the size.
        /// </summary>
        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));

            Url = reader.ReadNullTerminated();
            ExceptedSize = reader.ReadUInt32();
        }
    }
}
