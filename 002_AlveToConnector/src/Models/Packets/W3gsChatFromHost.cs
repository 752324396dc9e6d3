/*
 * Encodes a host chat message: recipient ids behind a one-byte count, sender id, a flag byte,
 * optional extra flag bytes and UTF-8 text ended by a zero byte. Parse uses the flag to decide
 * whether four extra bytes follow, and ToPacket wraps the body as a W3Gs ChatFromHost packet.
 */
using System;
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsChatFromHost : IBinaryStructure
    {
        /// <summary>
        /// Flag values; Parse reads four extra bytes only when Flag equals GameMessage.
        /// </summary>
        public const byte LobbyMessage = 0x10;
        public const byte GameMessage = 0x20;
        
        public const byte All = 0x00;
        public const byte Allies = 0x01;
        public const byte Observers = 0x02;
        public const byte Private = 0x03;
        
        public byte[] ToPlayerIds { get; set; }

        public byte FromPlayerId { get; set; }
        public byte Flag { get; set; }
        public byte[] ExtraFlags { get; set; }
        public string Message { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            // The id count is written as a single byte, so at most 255 recipients fit.
            writer.Write((byte) ToPlayerIds.Length);
            writer.Write(ToPlayerIds);
            writer.Write(FromPlayerId);
            writer.Write(Flag);
            // ExtraFlags is written whatever Flag is, so for the output to parse back it must hold
            // four bytes when Flag is GameMessage and be empty otherwise.
            writer.Write(ExtraFlags);
            writer.Write(enc.GetBytes(Message));
            writer.Write((byte) 0);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            ToPlayerIds = reader.ReadBytes(reader.ReadByte());
            FromPlayerId = reader.ReadByte();
            Flag = reader.ReadByte();
            if (Flag == GameMessage)
            {
                ExtraFlags = reader.ReadBytes(4);
            }
            else
            {
                ExtraFlags = Array.Empty<byte>();
            }
            Message = reader.ReadNullTerminated();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.ChatFromHost, Assembly());
        }
    }
}
