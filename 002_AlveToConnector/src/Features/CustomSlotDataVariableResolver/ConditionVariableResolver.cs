/*
 * Exposes a named set of conditions as slot variables and stores them in a compact binary form. A
 * lookup strips the upper-cased prefix and an underscore from the requested name. It then finds
 * the condition by the remaining key and evaluates it for the given player through the variable
 * processor passed to the constructor. Assembly writes the conditions out and Parse rebuilds the
 * dictionary from such bytes, so Prefix must be set before any lookup and both methods must agree
 * on the record layout.
 */
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    public class ConditionVariableResolver : ISlotVariablesResolver, IBinaryStructure
    {
        public string Prefix { get; set; }
        /// <summary>
        /// Keyed by the bare variable name without prefix. Parse replaces the whole dictionary, so
        /// a reference obtained earlier through Variables keeps the old set.
        /// </summary>
        ConcurrentDictionary<string, ConditionResolver.ICondition> _variables = new ConcurrentDictionary<string, ConditionResolver.ICondition>();

        public event VariablesUpdatedDelegate Updated;

        private AbstractVariableProcessor _variableProcessor;
        private ISlotVariablesResolver _parentVariablesResolver;

        public VariableResolversEnum Type => VariableResolversEnum.Condition;

        public ConcurrentDictionary<string, ConditionResolver.ICondition> Variables { 
            get => _variables; 
            set => _variables = value; 
        }

        public ConditionVariableResolver(AbstractVariableProcessor variableProcessor, ISlotVariablesResolver parentVariablesResolver)
        {
            _variableProcessor = variableProcessor;
            _parentVariablesResolver = parentVariablesResolver;
        }

        public string ResolveVariable(byte playerId, string variableName)
        {
            // Only names beginning with the upper-cased prefix and an underscore belong here: with
            // Prefix "cond", "COND_READY" passes and becomes the key "READY", while "cond_READY"
            // returns null.
            if (!variableName.StartsWith(Prefix.ToUpper() + "_"))
            {
                return null;
            }

            variableName = variableName.Substring(this.Prefix.Length + 1);

            if (_variables.TryGetValue(variableName, out ConditionResolver.ICondition condition))
            {
                return condition.Evaluate(playerId, _variableProcessor);
            }
            return null;
        }

        public IReadOnlyDictionary<string,string> GetPlayerVariables(byte playerId)
        {
            Dictionary<string, string> variables = new Dictionary<string, string>();
            foreach (var condition in _variables)
            {
                // Keys here use Prefix as stored, not upper-cased, and every condition is
                // evaluated again for the player on each call.
                variables.Add(this.Prefix + "_" + condition.Key, condition.Value.Evaluate(playerId, _variableProcessor));
            }
            return variables;
        }

        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(stream);
            UTF8Encoding encoding = new UTF8Encoding();
            
            // Layout: one count byte, then for each entry the UTF-8 key, a zero terminator, the
            // condition type byte, a little-endian ushort payload length and the payload itself.
            binaryWriter.Write((byte)_variables.Count);
            foreach (var condition in _variables)
            {
                binaryWriter.Write(encoding.GetBytes(condition.Key));
                binaryWriter.Write((byte)0);

                binaryWriter.Write((byte)condition.Value.Type);
                var bytes = condition.Value.Assembly();
                // Example: a 3-byte condition payload is preceded by 03 00, which Parse reads back
                // with ReadUInt16 before taking exactly that many bytes.
                binaryWriter.Write((ushort)bytes.Length);
                binaryWriter.Write(bytes);
            }

            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var binaryReader = new BinaryReader(new MemoryStream(data, false));
            byte variableCount = binaryReader.ReadByte();
            _variables = new ConcurrentDictionary<string, ConditionResolver.ICondition>();
            for (int i = 0; i < variableCount; i++)
            {
                // Reads the key up to the zero byte that Assembly writes after it.
                string variableKey = StreamUtils.ReadNullTerminated(binaryReader);
                byte conditionType = binaryReader.ReadByte();
                ushort variablesBytesLength = binaryReader.ReadUInt16();
                byte[] variablesData = binaryReader.ReadBytes(variablesBytesLength);
                ConditionResolver.ICondition variable = null;
                // Only Enum conditions are rebuilt. Other types are dropped silently and a failed
                // parse is logged and dropped. The length-prefixed read above has already consumed
                // the payload, so the next entry still starts at the right offset.
                if (conditionType == (byte)ConditionResolver.ConditionType.Enum)
                {
                    try { 
                        variable = new ConditionResolver.EnumCondition();
                        variable.Parse(variablesData);

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        variable = null;
                    }
                }
                if (variable != null)
                {
                    _variables.TryAdd(variableKey, variable);
                }
            }
        }
    }
}
