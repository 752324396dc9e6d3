/*
 * Encodes chat sent to the host, whose content depends on the flag byte: 0x10 carries a text
 * message, 0x20 carries four extra bytes and a text message, and any other flag carries one value
 * byte. Message and ByteValue are two views of the same Payload object, so only the one that
 * matches Flag is valid. ToPacket wraps the body as a W3Gs ChatToHost packet.
 */
using System;
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    internal class W3gsChatToHost : IBinaryStructure
    {
        public byte[] ToPlayerIds { get; set; }

        public byte FromPlayerId { get; set; }
        public byte Flag { get; set; }
        /// <summary>
        /// Holds a string for flags 0x10 and 0x20 and a boxed byte otherwise; reading ByteValue
        /// while it holds a string, or Message while it holds a byte, throws InvalidCastException.
        /// </summary>
        public object Payload { get; set; }
        public byte[] ExtraFlags { get; set; }

        public string Message
        {
            get { return (string) Payload; }
            set { Payload = value; }
        }

        public byte ByteValue
        {
            get { return (byte) Payload; }
            set { Payload = value; }
        }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            writer.Write((byte) ToPlayerIds.Length);
            writer.Write(ToPlayerIds);
            writer.Write(FromPlayerId);
            writer.Write(Flag);
            if (Flag == 0x10)
            {
                writer.Write(enc.GetBytes(Message));
                writer.Write((byte) 0);
            }
            else if (Flag == 0x20)
            {
                // Parse reads exactly four bytes back after a 0x20 flag, so ExtraFlags needs four
                // bytes for the body to round-trip.
                writer.Write(ExtraFlags);
                writer.Write(enc.GetBytes(Message));
                writer.Write((byte) 0);
            }
            else
            {
                writer.Write(ByteValue);
            }

            return stream.ToArray();
        }


        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            ToPlayerIds = reader.ReadBytes(reader.ReadByte());
            FromPlayerId = reader.ReadByte();
            Flag = reader.ReadByte();
            if (Flag == 0x20)
            {
                ExtraFlags = reader.ReadBytes(4);
            }
            else
            {
                ExtraFlags = Array.Empty<byte>();
            }

            if (Flag == 0x10 || Flag == 0x20)
            {
                Message = reader.ReadNullTerminated();
            }
            else
            {
                ByteValue = reader.ReadByte();
            }
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.ChatToHost, Assembly());
        }
    }
}
