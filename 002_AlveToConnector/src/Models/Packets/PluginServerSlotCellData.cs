/*
 * Builds the body that sets one slot cell: type, row and column as single bytes, then the cell
 * text in UTF-8 with a closing zero byte.
 */
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class PluginServerSlotCellData : IBinaryStructure
    {
        public byte Type { get; set; }
        public byte Row { get; set; }
        public byte Column { get; set; }
        public string Data { get; set; }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            writer.Write(Type);
            // Row and column are bytes, so each addresses at most 256 positions, 0 to 255.
            writer.Write(Row);
            writer.Write(Column);
            writer.Write(enc.GetBytes(Data));
            writer.Write((byte) 0);
            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            throw new System.NotImplementedException();
        }
    }
}
