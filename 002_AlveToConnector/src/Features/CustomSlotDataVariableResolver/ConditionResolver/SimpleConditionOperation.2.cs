using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    public class SimpleConditionOperation : IBinaryStructure
    {
        public string VariableName { get; set; }

        public string Value { get; set; }

        public Operations Operation { get; set; }

        /// <summary>
        /// Per-thread set of (player, resolver) pairs being evaluated. A variable whose resolution
        /// evaluates this same condition again for the same pair is detected here instead of
        /// recursing without end.
        /// </summary>
        private static ThreadLocal<HashSet<Tuple<byte, ISlotVariablesResolver>>> callFrames = new ThreadLocal<HashSet<Tuple<byte, ISlotVariablesResolver>>>(() => new HashSet<Tuple<byte, ISlotVariablesResolver>>());

        public bool Elevation(byte playerId, ISlotVariablesResolver resolver)
        {
            var frame = new Tuple<byte, ISlotVariablesResolver>(playerId, resolver);
            // Re-entry for a pair already on this thread's stack yields false rather than a value.
            if (callFrames.Value.Contains(frame))
                return false;
            callFrames.Value.Add(frame);
            try
            {
                switch (Operation)
                {
                    case Operations.Equal:
                        return Value.Equals(resolver.ResolveVariable(playerId, VariableName));
                    case Operations.EqualIgnoreCase:
                        return Value.Equals(resolver.ResolveVariable(playerId, VariableName), StringComparison.OrdinalIgnoreCase);
                    case Operations.NotEqual:
                        return !Value.Equals(resolver.ResolveVariable(playerId, VariableName));
                    case Operations.NotEqualIgnoreCase:
                        return !Value.Equals(resolver.ResolveVariable(playerId, VariableName),
                            StringComparison.OrdinalIgnoreCase);
                    case Operations.Contains:
                    {
                        var value = resolver.ResolveVariable(playerId, VariableName);
                        return value != null && value.Contains(Value);
                    }
                    case Operations.ContainsIgnoreCase:
                    {
                        var value = resolver.ResolveVariable(playerId, VariableName);
                        return value != null &&
                               value.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
                    }
                    case Operations.LessThan:
                    case Operations.LessEqual:
                    case Operations.GreaterThan:
                    case Operations.GreaterEqual:
                    {
                        var value = resolver.ResolveVariable(playerId, VariableName);
                        return value != null && CompareNumbers(value, Value, Operation);
                    }
                    case Operations.BitAndAll:
                    {
                        var value = resolver.ResolveVariable(playerId, VariableName);
                        if (value == null)
                            return false;
                        // Both sides must parse as long, else false. BitAndAll needs every bit of
                        // Value set: 13 (1101) & 5 (0101) = 5, true.
                        if (long.TryParse(value, out var valueNL) && long.TryParse(Value, out var valueNR))
                            return (valueNL & valueNR) == valueNR;
                        return false;
                    }
                    case Operations.BitAndAny:
                    {
                        var value = resolver.ResolveVariable(playerId, VariableName);
                        if (value == null)
                            return false;
                        // BitAndAny needs any shared bit: 13 (1101) & 2 (0010) = 0, false.
                        if (long.TryParse(value, out var valueNL) && long.TryParse(Value, out var valueNR))
                            return (valueNL & valueNR) != 0;
                        return false;
                    }
                }

                // Operation bytes outside the handled cases evaluate to false.
                return false;
            }
            finally
            {
                // Done in finally so a throwing resolver doesn't leave the pair marked, which
                // would make every later evaluation for it on this thread return false.
                callFrames.Value.Remove(frame);
            }
        }

        private bool CompareNumbers(string left, string right, Operations operation)
        {
            // Integers are tried first so large values compare exactly instead of through double
            // rounding.
            if (long.TryParse(left, out var leftN) && long.TryParse(right, out var rightN))
            {
                switch (operation)
                {
                    case Operations.GreaterEqual:
                        return leftN >= rightN;
                    case Operations.GreaterThan:
                        return leftN > rightN;
                    case Operations.LessEqual:
                        return leftN <= rightN;
                    case Operations.LessThan:
                        return leftN < rightN;
                }
            }

            // Fallback with invariant culture: "1,000.5" reads as 1000.5. No sign is allowed, so
            // "-1.5" doesn't parse and the result is false.
            if (double.TryParse(left, NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var leftF) && double.TryParse(right, NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var rightF))
            {
                switch (operation)
                {
                    case Operations.GreaterEqual:
                        return leftF >= rightF;
                    case Operations.GreaterThan:
                        return leftF > rightF;
                    case Operations.LessEqual:
                        return leftF <= rightF;
                    case Operations.LessThan:
                        return leftF < rightF;
                }
            }

            return false;
        }


        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var encoding = new UTF8Encoding();
            // Layout is UTF-8 name, 0, operation byte, UTF-8 value, 0. The raw bytes carry no
            // length prefix, so the zero is the only delimiter and neither string may contain a
            // NUL char.
            writer.Write(encoding.GetBytes(VariableName));
            writer.Write((byte) 0);
            writer.Write((byte) Operation);
            writer.Write(encoding.GetBytes(Value));
            writer.Write((byte) 0);
            return stream.ToArray();
        }

        public void Parse(BinaryReader reader)
        {
            VariableName = reader.ReadNullTerminated();
            // The byte is cast without range checking; unknown values only show up as false when
            // evaluated.
            Operation = (Operations) reader.ReadByte();
            Value = reader.ReadNullTerminated();
        }

        public void Parse(byte[] data)
        {
            // Reads a single condition; bytes after the second terminator are ignored.
            var reader = new BinaryReader(new MemoryStream(data, false));
            Parse(reader);
        }

        protected bool Equals(SimpleConditionOperation other)
        {
            return VariableName == other.VariableName && Value == other.Value && Operation == other.Operation;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((SimpleConditionOperation) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (((VariableName != null ? VariableName.GetHashCode() : 0) * 397) ^
                        (Value != null ? Value.GetHashCode() : 0)) * 397 ^ (byte) Operation;
            }
        }
    }
}
