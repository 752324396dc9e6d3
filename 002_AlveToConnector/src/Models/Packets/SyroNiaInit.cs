/*
 * Holds the init data JwtToken, UserAgent, three client id strings, the IsVm flag and an
 * EnabledFeatures value. Assembly writes the five strings as UTF-8 with a zero byte after each,
 * then one flag byte and a little-endian 32-bit value; Parse reads them back in that order.
 * ToPacket sends the result as a Gps packet of type SyroNiaInit.
 */
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;

namespace AlveTo.Connector.Models.Packets
{
    internal class SyroNiaInit : IBinaryStructure
    {
        public string JwtToken { get; set; }
        public string UserAgent { get; set; }
        public string ClientIdValue1 { get; set; }
        public string ClientIdValue2 { get; set; }
        public string ClientIdValue3 { get; set; }
        public bool IsVm { get; set; }
        public uint EnabledFeatures { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            writer.Write(enc.GetBytes(JwtToken));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(UserAgent));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(ClientIdValue1));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(ClientIdValue2));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(ClientIdValue3));
            writer.Write((byte) 0);
            // IsVm is sent as 1 or 0, but Parse treats any non-zero byte as true, e.g. 2 also
            // reads as true.
            writer.Write(IsVm ? (byte) 1 : (byte) 0);
            writer.Write(EnabledFeatures);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));

            // Field order must match Assembly exactly; no lengths are stored, so a misordered read
            // shifts every later field.
            JwtToken = reader.ReadNullTerminated();
            UserAgent = reader.ReadNullTerminated();
            ClientIdValue1 = reader.ReadNullTerminated();
            ClientIdValue2 = reader.ReadNullTerminated();
            ClientIdValue3 = reader.ReadNullTerminated();
            IsVm = reader.ReadByte() > 0;
            EnabledFeatures = reader.ReadUInt32();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.Gps, (byte)GpsTypes.SyroNiaInit, Assembly());
        }
    }
}
