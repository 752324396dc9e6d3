/*
 * Builds the body that carries a forced player nickname: its UTF-8 bytes followed by one zero
 * byte.
 */
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class PluginForcePlayerNameData : IBinaryStructure
    {
        public string Nickname { get; set; }


        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            // No length is written, so the zero byte is the only end marker of the name.
            writer.Write(enc.GetBytes(Nickname));
            writer.Write((byte) 0);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            throw new System.NotImplementedException();
        }
    }
}
