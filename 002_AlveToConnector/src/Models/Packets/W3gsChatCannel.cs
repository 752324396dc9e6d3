/*
 * Turns whatever SubPacket holds into a packet body and sends it as a W3Gs ChatChannel packet.
 */
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class W3gsChatCannel : IBinaryStructure
    {
        public object SubPacket { get; set; }

        /// <summary>
        /// SubPacket may be another IBinaryStructure, which is assembled, or raw bytes, which are
        /// returned as they are; null or any other type yields an empty body rather than an error.
        /// </summary>
        public byte[] Assembly()
        {
            if (SubPacket == null)
            {
                return new byte[0];
            }

            if (SubPacket is IBinaryStructure binarizable)
            {
                return binarizable.Assembly();
            }

            if (SubPacket is byte[] bytes)
            {
                return bytes;
            }

            return new byte[0];
        }

        public void Parse(byte[] data)
        {
            throw new System.NotImplementedException("Ну скорее всего это там какой то формат сериализации");
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.ChatChannel, Assembly());
        }
    }
}
