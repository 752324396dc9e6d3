/*
 * Reads and writes the five-byte payload that reports another player leaving: the player id byte
 * followed by an int32 left code, in the little-endian order that BinaryWriter and BinaryReader
 * use. ToPacket wraps Assembly's bytes in a W3GS PlayerLeaveOthers packet.
 */
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    class W3gsPlayerLeaveOthers
    {
        public byte PlayerId { get; set; }

        public int LeftCode { get; set; }

        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(PlayerId);
            writer.Write(LeftCode);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(data, false));
            PlayerId = stream.ReadByte();
            LeftCode = stream.ReadInt32();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.PlayerLeaveOthers, Assembly());
        }
    }
}
