/*
 * Picks a string by testing ordered conditions. Evaluate walks the operation list and returns the
 * value paired with the first SimpleConditionOperation that holds for the player, or DefaultValue
 * if none does. Adding, removing, evaluating, serializing and parsing all lock the list, so edits
 * from other threads wait for an evaluation to finish. Assembly writes DefaultValue, a one-byte
 * count and each operation followed by its value; Parse reads that layout back and replaces the
 * whole list.
 */
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    public class EnumCondition : ICondition, IBinaryStructure
    {
        /// <summary>
        /// Order matters: Evaluate returns on the first match, so earlier entries take precedence.
        /// </summary>
        private List<Tuple<SimpleConditionOperation, string>> operationList = new List<Tuple<SimpleConditionOperation, string>>();

        private string _defaultValue;
        public ConditionType Type => ConditionType.Enum;
        public string DefaultValue { get => _defaultValue; set => _defaultValue = value; }
        public IReadOnlyCollection<Tuple<SimpleConditionOperation, string>> Operations => operationList.AsReadOnly();

        public void AddOperation(SimpleConditionOperation operation, string value)
        {
            lock (operationList)
            {
                operationList.Add(new Tuple<SimpleConditionOperation, string>(operation, value));
            }
        }

        public void ClearOperation(SimpleConditionOperation operation, string value)
        {
            lock (operationList)
            {
                // Removes only the first equal entry. Tuple equality defers to
                // SimpleConditionOperation.Equals, so a new operation with the same name,
                // operation and value matches; no match does nothing.
                operationList.Remove(new Tuple<SimpleConditionOperation, string>(operation, value));
            }
        }

        public string Evaluate(byte playerId, ISlotVariablesResolver resolver)
        {
            lock (operationList)
            {
                foreach (var tuple in operationList)
                {
                    // A nested evaluation for the same player and resolver on this thread yields
                    // false, moving on to the next entry.
                    if (tuple.Item1.Evaluate(playerId, resolver))
                    {
                        return tuple.Item2;
                    }
                }

                // Null if DefaultValue was never set or parsed.
                return _defaultValue;
            }
        }

        public byte[] Assembly()
        {
            var ms = new MemoryStream();
            var writer = new BinaryWriter(ms);
            var encoding = new UTF8Encoding();

            // DefaultValue
            writer.Write(encoding.GetBytes(_defaultValue));
            // This zero byte ends the string for ReadNullTerminated in Parse; DefaultValue must be
            // non-null, since GetBytes rejects null.
            writer.Write((byte)0); // Nullable

            lock (operationList)
            {
                // operationList Length
                // Count is stored in one byte; more than 255 operations would wrap.
                writer.Write((byte)operationList.Count);
                foreach (var tuple in operationList)
                {
                    // SimpleConditionOperation
                    writer.Write(tuple.Item1.Assembly());
                    // operationList Data
                    writer.Write(encoding.GetBytes(tuple.Item2));
                    writer.Write((byte)0); // Nullable
                }
            }

            return ms.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data, false));
            // DefaultValue
            _defaultValue = reader.ReadNullTerminated();

            var opCount = reader.ReadByte();
            lock (operationList)
            {
                operationList.Clear();
                for (int i = 0; i < opCount; i++)
                {
                    // SimpleConditionOperation
                    var simpleOperation = new SimpleConditionOperation();
                    // Reads from this same reader, leaving it at the value string that follows.
                    simpleOperation.Parse(reader);

                    // operationList Data
                    operationList.Add(new Tuple<SimpleConditionOperation, string>(simpleOperation, reader.ReadNullTerminated()));
                }
            }
        }
    }
}
