/*
 * Reads a player id and a set of name/value string pairs for that player from a binary block.
 */
using System.Collections.Generic;
using System.IO;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;

namespace AlveTo.Connector.Models.Packets
{
    public class CysalixSlotsBindVariables: IBinaryStructure
    {

        
        public byte PlayerId { get; set; }
        public IDictionary<string, string> VariablesDictionary { get; set; }

        public byte[] Assembly()
        {
            
            throw new System.NotImplementedException();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            PlayerId = reader.ReadByte();
            // The pair count is a little-endian 16-bit value, so at most 65535 pairs; each pair is
            // two ReadNullTerminated strings, name first.
            var length =  reader.ReadUInt16();
            VariablesDictionary = new Dictionary<string, string>();
            for (var i = 0; i < length; i++)
            {
                var name = reader.ReadNullTerminated();
                var value = reader.ReadNullTerminated();
                // Indexer assignment means a repeated name keeps the last value instead of
                // throwing as Add would.
                VariablesDictionary[name] = value;
            }
        }
    }
}
