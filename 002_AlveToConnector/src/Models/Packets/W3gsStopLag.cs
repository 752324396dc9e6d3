/*
 * Reads and writes the five-byte W3GS stop-lag payload for one player: the player id byte followed
 * by a uint32 lag time in little-endian order. This is the same layout as a StartLag entry, and
 * ToPacket wraps it as a StopLag packet.
 */
using AlveTo.Connector.Services.Interfaces;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsStopLag : IBinaryStructure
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

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.StopLag, Assembly());
        }
    }
}
