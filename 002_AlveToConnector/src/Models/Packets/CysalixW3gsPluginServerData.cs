/*
 * Wraps a plugin payload behind a one-byte sub-type and sends it as a W3Gs packet of type
 * CysalixPluginData.
 */
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class CysalixW3gsPluginServerData : IBinaryStructure
    {
        public SubPacketType SubType { get; set; }
        public IBinaryStructure Payload { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte) SubType);
            // The payload is appended with no length prefix, so it runs to the end of the packet
            // body.
            writer.Write(Payload.Assembly());
            return stream.ToArray();
        }


        public void Parse(byte[] data)
        {
            throw new System.NotImplementedException();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.CysalixPluginData, Assembly());
        }
    }
}
