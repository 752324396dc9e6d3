using System.Collections.Concurrent;
using System.IO;
using System.Text;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// Returns the value of the first operation whose test passes, or DefaultValue when none pass.
    /// </summary>
    public class EnumCondition : ICondition
    {
        public ConditionType Type => ConditionType.Enum;
        private ConcurrentDictionary<SimpleConditionOperation, string> operations = new ConcurrentDictionary<SimpleConditionOperation, string>();
        private string _defaultValue;

        public string DefaultValue
        {
            get => _defaultValue;
            set => _defaultValue = value;
        }

        public ConcurrentDictionary<SimpleConditionOperation, string> Operations
        {
            get => operations;
            set => operations = value;
        }

        public string Evaluate(byte playerId, ISlotVariablesResolver resolver)
        {
            // The order of ConcurrentDictionary enumeration is not defined, so overlapping tests
            // have no guaranteed priority.
            foreach (var operation in operations)
            {
                if (operation.Key.Elevation(playerId, resolver))
                {
                    return operation.Value;
                }
            }
            
            return _defaultValue;
        }

        public byte[] Assembly()
        {
            var memoryStream = new MemoryStream();
            var binaryWriter = new BinaryWriter(memoryStream);
            var enc = new UTF8Encoding();
            // Layout: default text, zero byte, count byte, then each operation followed by its
            // zero-terminated value.
            binaryWriter.Write(enc.GetBytes(_defaultValue));
            binaryWriter.Write((byte) 0x00);
            // Count is stored in one byte; more than 255 operations would wrap.
            binaryWriter.Write((byte) operations.Count);
            foreach (var operation in operations)
            {
                binaryWriter.Write(operation.Key.Assembly());
                binaryWriter.Write(enc.GetBytes(operation.Value));
                binaryWriter.Write((byte) 0x00);
            }
            return memoryStream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var br = new BinaryReader(new MemoryStream(data, false));
            _defaultValue = br.ReadNullTerminated();
            var cnt = br.ReadByte();
            operations.Clear();
            for (int i = 0; i < cnt; i++)
            {
                SimpleConditionOperation op = new SimpleConditionOperation();
                op.Parse(br);
                var value = br.ReadNullTerminated();
                // An operation equal to an earlier one is dropped by TryAdd.
                operations.TryAdd(op, value);
            }
        }
    }
}
