/*
 * Carries the slot-initialization settings as one binary block: a user-template flag, a
 * placeholder for undefined values, two five-field template holders and a list of variable
 * resolvers. Assembly writes these in that fixed order and Parse reads them back in the same
 * order, so the two methods must change together. Each resolver travels as a type byte, a prefix
 * string and a length-prefixed payload produced by its own Assembly. Parse builds resolvers with
 * the processor, parent resolver and connector given to the constructor, so an instance used for
 * parsing needs the three-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlveTo.Connector.Features;
using CustomSlotDataVariableResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using NLog;

namespace AlveTo.Connector.Models.Packets
{
    public class CysalixSlotsInit : IBinaryStructure
    {
        /// <summary>
        /// Only Parse uses these three fields, handing them to the resolvers it builds; the
        /// parameterless constructor leaves them null.
        /// </summary>
        private AbstractVariableProcessor _variableProcessor;
        private Connector _connector;
        private ISlotVariablesResolver _parentResolver;
        public TemplateHolder TemplateHolder { get; set; }
        public TemplateHolder DefaultTemplateHolder { get; set; }
        public bool EnableUserTemplate { get; set; }
        public string UndefinedValue { get; set; }
        public ISlotVariablesResolver[] Resolvers { get; set; }

        /// <summary>
        /// connector is optional and is passed only to web resolvers; condition resolvers never
        /// receive it.
        /// </summary>
        public CysalixSlotsInit(AbstractVariableProcessor variableProcessor, ISlotVariablesResolver parentResolver,
            Connector connector = null)
        {
            _variableProcessor = variableProcessor;
            _parentResolver = parentResolver;
            _connector = connector;
        }

        /// <summary>
        /// Leaves the resolver dependencies null; resolvers built by Parse on such an instance
        /// receive nulls.
        /// </summary>
        public CysalixSlotsInit()
        {
        }

        public byte[] Assembly()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var enc = new UTF8Encoding();
            writer.Write(EnableUserTemplate);
            writer.Write(enc.GetBytes(UndefinedValue));
            writer.Write((byte) 0);

            // Both template holders are written field by field in the fixed order LoadCounter,
            // PlayerName, Race, Team, Handicap; Parse depends on that order. A field that is not
            // set (null) goes out empty, as Parse reads it.
            writer.Write(enc.GetBytes(TemplateHolder.LoadCounter ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(TemplateHolder.PlayerName ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(TemplateHolder.Race ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(TemplateHolder.Team ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(TemplateHolder.Handicap ?? ""));
            writer.Write((byte) 0);

            writer.Write(enc.GetBytes(DefaultTemplateHolder.LoadCounter ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(DefaultTemplateHolder.PlayerName ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(DefaultTemplateHolder.Race ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(DefaultTemplateHolder.Team ?? ""));
            writer.Write((byte) 0);
            writer.Write(enc.GetBytes(DefaultTemplateHolder.Handicap ?? ""));
            writer.Write((byte) 0);
            // The resolver count is cast to a byte, so at most 255 resolvers fit; each payload
            // length is written as a 16-bit value, limiting one payload to 65535 bytes.
            writer.Write((byte) Resolvers.Length);
            foreach (var resolver in Resolvers)
            {
                // Every resolver must also implement IBinaryStructure; the first one that does not
                // aborts the whole assembly with ArgumentException.
                if (resolver is IBinaryStructure binarySerializable)
                {
                    writer.Write((byte) resolver.Type);
                    writer.Write(enc.GetBytes(resolver.Prefix));
                    writer.Write((byte) 0);

                    var data = binarySerializable.Assembly();
                    writer.Write((ushort) data.Length);
                    writer.Write(data);
                }
                else
                {
                    throw new ArgumentException($"{resolver.GetType().FullName} not implements IBinaryStructure");
                }
            }

            return stream.ToArray();
        }

        public void Parse(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            EnableUserTemplate = reader.ReadBoolean();
            UndefinedValue = reader.ReadNullTerminated();
            TemplateHolder = new TemplateHolder()
            {
                LoadCounter = reader.ReadNullTerminated(),
                PlayerName = reader.ReadNullTerminated(),
                Race = reader.ReadNullTerminated(),
                Team = reader.ReadNullTerminated(),
                Handicap = reader.ReadNullTerminated()
            };

            DefaultTemplateHolder = new TemplateHolder()
            {
                LoadCounter = reader.ReadNullTerminated(),
                PlayerName = reader.ReadNullTerminated(),
                Race = reader.ReadNullTerminated(),
                Team = reader.ReadNullTerminated(),
                Handicap = reader.ReadNullTerminated()
            };

            // Reverses Assembly's null-to-empty mapping: every readable and writable string
            // property of TemplateHolder that comes back as an empty string is set to null in both
            // holders. For example a holder with Team null is sent as a lone zero byte, comes back
            // empty and is restored to null here.
            foreach (var property in typeof(TemplateHolder).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.PropertyType == typeof(string))
                {
                    if ("".Equals(property.GetValue(TemplateHolder)))
                    {
                        property.SetValue(TemplateHolder, null);
                    }

                    if ("".Equals(property.GetValue(DefaultTemplateHolder)))
                    {
                        property.SetValue(DefaultTemplateHolder, null);
                    }
                }
            }

            var numResolvers = reader.ReadByte();
            var resolvers = new List<ISlotVariablesResolver>();
            for (var i = 0; i < numResolvers; i++)
            {
                var type = reader.ReadByte();
                var prefix = reader.ReadNullTerminated();
                // The payload is read in full before the type is examined, so an unknown type byte
                // drops that resolver while keeping the reader aligned on the next one.
                var dataLength = reader.ReadUInt16();
                var bytes = reader.ReadBytes(dataLength);
                switch ((CustomSlotDataVariableResolver.VariableResolversEnum) type)
                {
                    case CustomSlotDataVariableResolver.VariableResolversEnum.Web:

                        var webVariableResolver =
                            new CustomSlotDataVariableResolver.WebVariableResolver(_variableProcessor, _parentResolver,
                                _connector);
                        // Web resolvers get their prefix before Parse runs, condition resolvers
                        // after it; the prefix comes from this block, not from the payload.
                        webVariableResolver.Prefix = prefix;
                        webVariableResolver.Parse(bytes);
                        resolvers.Add(webVariableResolver);
                        break;
                    case CustomSlotDataVariableResolver.VariableResolversEnum.Condition:
                        var conditionResolver =
                            new CustomSlotDataVariableResolver.ConditionVariableResolver(_variableProcessor,
                                _parentResolver);
                        conditionResolver.Parse(bytes);
                        conditionResolver.Prefix = prefix;
                        resolvers.Add(conditionResolver);
                        break;
                }
            }

            // The result replaces any earlier Resolvers array and holds only the recognised
            // resolvers, in wire order.
            Resolvers = resolvers.ToArray();
        }
    }
}
