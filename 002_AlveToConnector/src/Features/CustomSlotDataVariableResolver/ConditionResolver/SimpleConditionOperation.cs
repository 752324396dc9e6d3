/*
 * Tests one variable against a constant: Evaluate asks the resolver for VariableName's value for a
 * player and compares it with Value by Operation. A per-thread set of player and resolver pairs
 * blocks re-entry, so a nested evaluation for the same pair on one thread returns false. Numeric
 * operations go through CompareNumbers, and bit operations need both sides to parse as long.
 * Assembly and Parse share one byte layout, and value equality lets instances be matched by
 * content.
 */
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    public class SimpleConditionOperation : IBinaryStructure
    {
        // Prevents Stack Overflow
        private static ThreadLocal<HashSet<Tuple<byte, ISlotVariablesResolver>>> callFrames = new ThreadLocal<HashSet<Tuple<byte, ISlotVariablesResolver>>>(() => new HashSet<Tuple<byte, ISlotVariablesResolver>>());

        public string VariableName { get; set; }
        public string Value { get; set; }
        public Operations Operation { get; set; }

        public bool Evaluate(byte playerId, ISlotVariablesResolver resolver)
        {
            var frameKey = new Tuple<byte, ISlotVariablesResolver>(playerId, resolver);
            if (callFrames.Value.Contains(frameKey))
            {
                return false;
            }

            callFrames.Value.Add(frameKey);

            // The finally clears the mark on every exit, including returns and exceptions from the
            // resolver.
            try
            {
                switch (Operation)
                {
                    case Operations.Equal:
                        // Value must be non-null here, or calling Equals on it throws
                        // NullReferenceException.
                        return Value.Equals(resolver.ResolveVariable(playerId, VariableName));
                    case Operations.EqualIgnoreCase:
                        return Value.Equals(resolver.ResolveVariable(playerId, VariableName), StringComparison.OrdinalIgnoreCase);
                    case Operations.NotEqual:
                        return !Value.Equals(resolver.ResolveVariable(playerId, VariableName));
                    case Operations.NotEqualIgnoreCase:
                        return !Value.Equals(resolver.ResolveVariable(playerId, VariableName), StringComparison.OrdinalIgnoreCase);
                    case Operations.Contains:
                        {
                            var variableString = resolver.ResolveVariable(playerId, VariableName);
                            if (variableString == null)
                                return false;
                            // string.Contains compares ordinally and case-sensitively.
                            return variableString.Contains(Value);
                        }
                    case Operations.ContainsIgnoreCase:
                        {
                            var variableString = resolver.ResolveVariable(playerId, VariableName);
                            if (variableString == null)
                                return false;
                            return variableString.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
                        }
                    case Operations.LessThan:
                    case Operations.LessEqual:
                    case Operations.GreaterThan:
                    case Operations.GreaterEqual:
                        {
                            var variableString = resolver.ResolveVariable(playerId, VariableName);
                            if (variableString == null)
                                return false;
                            return CompareNumbers(variableString, Value, Operation);
                        }
                    case Operations.BitAndAll:
                        {
                            var variableString = resolver.ResolveVariable(playerId, VariableName);
                            if (variableString == null)
                                return false;
                            // Every bit of Value must be set: variable 13 (1101) with Value 5
                            // (0101) gives 13 & 5 = 5, true; Value 2 gives 0, false. Non-integers
                            // give false.
                            if (long.TryParse(variableString, out var variableNum) && long.TryParse(Value, out var valueNum))
                                return (variableNum & valueNum) == valueNum;
                            return false;
                        }
                    case Operations.BitAndAny:
                        {
                            var variableString = resolver.ResolveVariable(playerId, VariableName);
                            if (variableString == null)
                                return false;
                            // Any shared bit suffices: 13 & 6 = 4, non-zero, so true.
                            if (long.TryParse(variableString, out var variableNum) && long.TryParse(Value, out var valueNum))
                                return (variableNum & valueNum) != 0;
                            return false;
                        }
                }
            }
            finally
            {
                callFrames.Value.Remove(frameKey);
            }

            // Reached only for Operation bytes outside the switch.
            return false;
        }

        /// <summary>
        /// Tries long first so large integers compare exactly, then double with invariant culture,
        /// allowing a sign, a decimal point and thousands commas but no exponent. Example: "10"
        /// GreaterThan "9.5" fails the long parse on the right, then 10.0 &gt; 9.5 gives true;
        /// "1e3" parses neither way and gives false.
        /// </summary>
        private bool CompareNumbers(string left, string right, Operations operation)
        {
            // Integers
            if (long.TryParse(left, out var leftLong) && long.TryParse(right, out var rightLong))
            {
                switch (operation)
                {
                    case Operations.GreaterEqual:
                        return leftLong >= rightLong;
                    case Operations.GreaterThan:
                        return leftLong > rightLong;
                    case Operations.LessEqual:
                        return leftLong <= rightLong;
                    case Operations.LessThan:
                        return leftLong < rightLong;
                }
            }

            // Floats
            if (double.TryParse(left, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var leftDouble) &&
                double.TryParse(right, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var rightDouble))
            {
                switch (operation)
                {
                    case Operations.GreaterEqual:
                        return leftDouble >= rightDouble;
                    case Operations.GreaterThan:
                        return leftDouble > rightDouble;
                    case Operations.LessEqual:
                        return leftDouble <= rightDouble;
                    case Operations.LessThan:
                        return leftDouble < rightDouble;
                }
            }

            return false;
        }

        /// <summary>
        /// Layout: VariableName as UTF-8 plus a zero byte, one Operation byte, then Value plus a
        /// zero byte; both strings must be non-null.
        /// </summary>
        public byte[] Assembly()
        {
            var ms = new MemoryStream();
            var writer = new BinaryWriter(ms);
            var encoding = new UTF8Encoding();

            // The raw bytes carry no length prefix, so the zero is the only delimiter and neither
            // string may contain a NUL char.
            // VariableName
            writer.Write(encoding.GetBytes(VariableName));
            writer.Write((byte)0); // Nullable

            // Operation
            writer.Write((byte)Operation);

            // Value
            writer.Write(encoding.GetBytes(Value));
            writer.Write((byte)0); // Nullable

            return ms.ToArray();
        }

        /// <summary>
        /// Reads in Assembly's order and leaves the reader just past Value, so a caller can keep
        /// reading later fields from the same stream.
        /// </summary>
        public void Parse(BinaryReader reader)
        {
            // VariableName
            VariableName = reader.ReadNullTerminated();

            // Operation
            // The byte is cast without range checking; unknown values only show up as false when
            // evaluated.
            Operation = (Operations)reader.ReadByte();

            // Value
            Value = reader.ReadNullTerminated();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data, false));
            Parse(reader);
        }

        /// <summary>
        /// Used by Tuple equality when EnumCondition removes an entry by content.
        /// </summary>
        protected bool Equals(SimpleConditionOperation other)
        {
            return VariableName == other.VariableName && Value == other.Value && Operation == other.Operation;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SimpleConditionOperation)obj);
        }

        /// <summary>
        /// Multiply-and-xor over the same three properties Equals compares; changing any of them
        /// while the instance is a key in a hashed set or dictionary strands it.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (VariableName != null ? VariableName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)Operation;
                return hashCode;
            }
        }
    }
}
