/*
 * Builds and parses the W3GS join request, which carries the host counter, entry key, listen port,
 * peer key, player name, requested slot and local endpoint. Assembly and Parse walk the same field
 * order, and ToPacket wraps Assembly's output as a ReqJoin packet.
 */
using AlveTo.Connector.Services.Interfaces;
using System.IO;
using System.Net;
using System.Text;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsReqJoin : IBinaryStructure
    {

        public uint HostCounter { get; set; }

        public uint EntryKey { get; set; }

        public ushort ListenPort { get; set; }

        public uint PeerKey { get; set; }

        public string PlayerName { get; set; }

        public IPEndPoint LocalEndPoint { get; set; }

        public byte RequiredSlot { get; set; }

        /// <summary>
        /// The fields go in order with single bytes between them: a zero byte after the entry key
        /// and a zero terminator after the name. After the name come a flag byte, the slot, a
        /// ushort 2, the port, the address bytes and finally eight zero bytes. PlayerName and
        /// LocalEndPoint must be set.
        /// </summary>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            UTF8Encoding utf8Encoding = new UTF8Encoding();

            writer.Write(HostCounter);
            writer.Write(EntryKey);
            writer.Write((byte)0x00);
            writer.Write(ListenPort);
            writer.Write(PeerKey);
            writer.Write(utf8Encoding.GetBytes(PlayerName));
            writer.Write((byte)0x00);
            writer.Write((byte)0x01); // Make sure we add a internal ip address
            writer.Write(RequiredSlot);
            writer.Write((ushort)0x02);
            writer.Write((ushort)LocalEndPoint.Port);
            writer.Write(LocalEndPoint.Address.GetAddressBytes());
            writer.Write(0);
            writer.Write(0);

            return stream.ToArray();
        }

        /// <summary>
        /// Skips the same separator bytes, and the ushort before the port, by seeking. It reads
        /// exactly four address bytes and leaves the trailing zeros unread.
        /// </summary>
        public void Parse(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data, false);
            BinaryReader reader = new BinaryReader(stream);


            HostCounter = reader.ReadUInt32();
            EntryKey = reader.ReadUInt32();
            reader.ReadByte();
            ListenPort = reader.ReadUInt16();
            PeerKey = reader.ReadUInt32();
            PlayerName = Utils.StreamUtils.ReadNullTerminated(reader);
            reader.ReadByte();
            RequiredSlot = reader.ReadByte();
            stream.Seek(2, SeekOrigin.Current);
            ushort port = reader.ReadUInt16();
            byte[] ipAddress = reader.ReadBytes(4);
            LocalEndPoint = new IPEndPoint(new IPAddress(ipAddress), port);
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.ReqJoin, Assembly());
        }
    }
}
