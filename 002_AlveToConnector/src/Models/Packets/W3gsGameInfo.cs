/*
 * Encodes the game advertisement body: product and version bytes, host counter, entry key, game
 * name, an encoded stat string with map and host details, slot counts, game type, uptime and host
 * port. The nested StatString builds the inner block from the map fields and host name, which
 * StatStringUtils encodes before it enters the outer body; Parse reverses both layers. Field order
 * and the fixed widths Parse expects must match Assembly, since only zero terminators mark
 * lengths. ToPacket wraps the result as a W3Gs GameInfo packet.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsGameInfo : IBinaryStructure
    {

        public byte[] MapGameType { get; set; }
        public string GameName { get; set; }
        public uint UpTime { get; set; }
        public uint SlotsTotal { get; set; }
        public uint SlotsOpen { get; set; }
        public ushort HostPort { get; set; }
        public uint HostCounter { get; set; }
        public uint EntryKey { get; set; }
        public byte[] MapFlags { get; set; }
        public byte[] MapWidth { get; set; }

        public byte[] MapHeight { get; set; }

        public byte[] MapCrc { get; set; }

        public string MapPath { get; set; }

        public string HostName { get; set; }

        public byte[] ProductId { get; set; }
        public byte[] Version { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();

            // Parse reads ProductId, Version and MapGameType as four bytes each, so these arrays
            // must have exactly that length.
            writer.Write(ProductId);
            writer.Write(Version);
            writer.Write(HostCounter);
            writer.Write(EntryKey);


            var name = enc.GetBytes(GameName);
            // The name is cut to its first 30 UTF-8 bytes, e.g. a 40-byte name keeps bytes 0 to
            // 29.
            if (name.Length > 30)
            {
                name = name.Take(30).ToArray();
            }

            writer.Write(name);
            writer.Write((byte) 0);

            // An extra zero byte follows the name's terminator; Parse skips it with a single
            // ReadByte.
            writer.Write((byte) 0);
            writer.Write(StatStringUtils.Encode(StatString.Assembly(this)));
            writer.Write((byte) 0);
            writer.Write(SlotsTotal);
            writer.Write(MapGameType);
            // Four fixed bytes sent between the game type and the open-slot count; Parse skips them.
            writer.Write(new byte[] {1, 0, 0, 0});
            writer.Write(SlotsOpen);
            writer.Write(UpTime);
            writer.Write(HostPort);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));

            ProductId = reader.ReadBytes(4);
            Version = reader.ReadBytes(4);
            HostCounter = reader.ReadUInt32();
            EntryKey = reader.ReadUInt32();
            GameName = reader.ReadNullTerminated();
            reader.ReadByte();
            var stat = new List<byte>();
            byte cbyte;

            // Stat bytes are collected up to the first zero, so the encoded stat string must
            // contain no zero byte or it would be cut short.
            while ((cbyte = reader.ReadByte()) > 0)
            {
                stat.Add(cbyte);
            }

            StatString.Parse(this, StatStringUtils.Decode(stat.ToArray()));

            SlotsTotal = reader.ReadUInt32();
            MapGameType = reader.ReadBytes(4);
            reader.ReadBytes(4);
            SlotsOpen = reader.ReadUInt32();
            UpTime = reader.ReadUInt32();
            HostPort = reader.ReadUInt16();
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.GameInfo, Assembly());
        }

        internal class StatString
        {
            public static byte[] Assembly(W3gsGameInfo data)
            {
                var stream = new MemoryStream();
                var writer = new BinaryWriter(stream);
                var enc = new UTF8Encoding();

                // Parse expects MapFlags of 4 bytes, width and height of 2 each and the CRC of 4,
                // so these arrays must have those sizes.
                writer.Write(data.MapFlags);
                writer.Write((byte) 0);
                writer.Write(data.MapWidth);
                writer.Write(data.MapHeight);
                writer.Write(data.MapCrc);
                writer.Write(enc.GetBytes(data.MapPath));
                writer.Write((byte) 0);
                writer.Write(enc.GetBytes(data.HostName));
                writer.Write((byte) 0);
                // Closes the block with one more zero byte after the host name, which Parse reads
                // and discards.
                writer.Write((byte) 0);

                return stream.ToArray();
            }

            public static void Parse(W3gsGameInfo instance, byte[] data)
            {
                var reader = new BinaryReader(new MemoryStream(data, true));

                instance.MapFlags = reader.ReadBytes(4);
                reader.ReadByte();
                instance.MapWidth = reader.ReadBytes(2);
                instance.MapHeight = reader.ReadBytes(2);
                instance.MapCrc = reader.ReadBytes(4);
                instance.MapPath = reader.ReadNullTerminated();
                instance.HostName = reader.ReadNullTerminated();
                reader.ReadByte();
            }
        }
    }
}
