/*
 * Serializes reconnect details for a player into a fixed 8-byte block and wraps it as a Gps Init
 * packet.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Models.Packets
{
    internal class GpssInit : IBinaryStructure
    {
        public ushort ReconnectPort { get; set; }
        public byte PlayerId { get; set; }
        public uint ReconnectKey { get; set; }
        public byte NumEmptyActions { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Layout in BinaryWriter's little-endian order: port (2 bytes), player id (1),
            // reconnect key (4), empty-action count (1); Parse reads the same offsets, e.g. port
            // 1000 becomes E8 03 at the start.
            writer.Write(ReconnectPort);
            writer.Write(PlayerId);
            writer.Write(ReconnectKey);
            writer.Write(NumEmptyActions);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            ReconnectPort = reader.ReadUInt16();
            PlayerId = reader.ReadByte();
            ReconnectKey = reader.ReadUInt32();
            NumEmptyActions = reader.ReadByte();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.Gps, (byte)GpsTypes.Init, Assembly());
        }
    }
}
