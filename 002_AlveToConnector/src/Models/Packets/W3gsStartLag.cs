/*
 * Reads and writes the W3GS start-lag payload. It holds a count byte followed by one five-byte
 * LaggerData entry per player, each a player id and a uint32 lag time. ToPacket wraps the bytes as
 * a StartLag packet.
 */
using AlveTo.Connector.Services.Interfaces;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    class W3gsStartLag : IBinaryStructure
    {

        public LaggerData[] Laggers { get; set; }

        /// <summary>
        /// Example: two laggers give 1 + 2 × 5 = 11 bytes. The count is written as one byte, so it
        /// can hold the array length only up to 255.
        /// </summary>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)Laggers.Length);
            for (int i = 0; i < Laggers.Length; ++i)
            {
                writer.Write(Laggers[i].Assembly());
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Reads exactly five bytes per entry after the count. If the payload is shorter, ReadBytes
        /// returns fewer bytes and the entry's ReadUInt32 hits the end of the stream.
        /// </summary>
        public void Parse(byte[] data)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(data, false));
            byte numGProxyPlayers = stream.ReadByte();
            Laggers = new LaggerData[numGProxyPlayers];
            for (int i = 0; i < Laggers.Length; i++)
            {
                Laggers[i] = new LaggerData();
                Laggers[i].Parse(stream.ReadBytes(5));
            }
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.StartLag, Assembly());
        }

        public class LaggerData : IBinaryStructure
        {
            public byte PlayerId { get; set; }

            public uint LagTime { get; set; }

            public byte[] Assembly()
            {
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(PlayerId);
                writer.Write(LagTime);
                return stream.ToArray();
            }

            public void Parse(byte[] data)
            {
                BinaryReader stream = new BinaryReader(new MemoryStream(data, false));

                PlayerId = stream.ReadByte();
                LagTime = stream.ReadUInt32();
            }
        }

    }
}
