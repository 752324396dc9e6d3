/*
 * Reads the fields of a W3GS player info payload: a uint32 join counter, a one-byte player id and
 * a null-terminated nickname. Bytes after the nickname are not read, and building this packet is
 * not supported.
 */
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsPlayerInfo : IBinaryStructure
    {

        public uint PlayerJoinCounter { get; set; }

        public byte PlayerId { get; set; }

        public string Nickname { get; set; }

        public byte[] Assembly()
        {
            throw new System.NotSupportedException();
        }

        public void Parse(byte[] data)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(data));
            PlayerJoinCounter = stream.ReadUInt32();
            PlayerId = stream.ReadByte();
            Nickname = StreamUtils.ReadNullTerminated(stream);
        }
    }
}
