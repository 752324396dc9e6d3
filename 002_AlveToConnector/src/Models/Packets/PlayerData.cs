/*
 * Serializes a player's id, nickname and optional avatar id into a typed, length-prefixed record;
 * parsing is not supported and always throws.
 */
using AlveTo.Connector.Services.Interfaces;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    public class PlayerData : IBinaryStructure
    {
        public string NickName { get; set; }

        public byte PlayerId { get; set; }

        public string AvatarId { get; set; }

        private static readonly byte Type = 3;

        /// <summary>
        /// The +6 counts the three tag bytes (8, 18, 34), the id byte and the two one-byte string
        /// lengths. Example: nickname "Abc" with no avatar gives length 9 and 1 + 4 + 9 = 14 bytes
        /// in all. A null AvatarId is written as an empty string.
        /// </summary>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            byte[] dataA = utf8.GetBytes(NickName);
            byte[] dataB = new byte[0];
            if (AvatarId != null)
            {
                dataB = utf8.GetBytes(AvatarId);
            }
            writer.Write(Type);
            writer.Write(dataA.Length + dataB.Length + 6);
            writer.Write((byte)8);
            writer.Write(PlayerId);
            writer.Write((byte)18);
            writer.Write((byte)dataA.Length);
            writer.Write(dataA);
            writer.Write((byte)34);
            writer.Write((byte)dataB.Length);
            writer.Write(dataB);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            throw new System.NotSupportedException("Ну скорее всего это там какой то формат сериализации");
        }
    }
}
