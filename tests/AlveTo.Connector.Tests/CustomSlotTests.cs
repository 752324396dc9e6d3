using AlveTo.Connector.Features;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class CustomSlotTests
    {
        private static byte[] BindVariables(byte playerId, string name, string value)
        {
            return ScriptedGameServer.Concat(new byte[] { playerId, 1, 0 }, Encoding.UTF8.GetBytes($"{name}\0{value}\0"));
        }

        /// <summary>
        /// Reads the client's slot cells (W3GS 0x4C, sub-type 2) into cells until done holds.
        /// </summary>
        private static void ReadCellsUntil(WarcraftIIISocket client, Dictionary<(byte, byte), string> cells, Func<bool> done)
        {
            while (!done())
            {
                var reader = new BinaryReader(new MemoryStream(TestClient.Read(client, W3GsTypes.CysalixPluginData).Paylaod));
                Assert.Equal((byte)SubPacketType.SlotCellData, reader.ReadByte());
                Assert.Equal(1, reader.ReadByte());
                var key = (reader.ReadByte(), reader.ReadByte());
                var text = reader.ReadBytes(1000);
                cells[key] = Encoding.UTF8.GetString(text, 0, text.Length - 1);
            }
        }

        [Fact]
        public void SlotInitWithTemplateWebAndConditionResolversGivesClientCellTexts()
        {
            using var http = new LoopbackHttpServer("application/json; charset=utf-8", Encoding.UTF8.GetBytes("{\"rank\":\"gold\",\"score\":120}"));
            using var server = new ScriptedGameServer();
            using var connector = new Connector(new Settings { HostPort = 0 });
            connector.EnabledFeatures.Add(new CustomSlotDataFactory(null));
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            using var remote = server.AcceptJoin();
            Assert.Equal(CustomSlotData.FeatureId, server.Init.EnabledFeatures);

            // The client plugin announces itself; the server answers once it has seen that.
            client.WritePacket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.CysalixPluginData, new byte[] { 0 }));
            ScriptedGameServer.Read(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.CysalixPluginData);

            var tier = new EnumCondition { DefaultValue = "low" };
            tier.AddOperation(new SimpleConditionOperation { VariableName = "WEB_SCORE", Operation = Operations.GreaterEqual, Value = "100" }, "high");
            tier.AddOperation(new SimpleConditionOperation { VariableName = "WEB_SCORE", Operation = Operations.GreaterEqual, Value = "50" }, "mid");
            var conditions = new ConditionVariableResolver(null, null) { Prefix = "COND" };
            conditions.Variables["TIER"] = tier;
            var init = new CysalixSlotsInit
            {
                EnableUserTemplate = false,
                UndefinedValue = "?",
                TemplateHolder = new TemplateHolder { LoadCounter = "", PlayerName = "${CORE_PLAYER_NAME} [${WEB_RANK}] ${COND_TIER}", Race = "${CORE_NONE}", Team = "", Handicap = "${} ${CORE_PLAYER_NAME}" },
                DefaultTemplateHolder = new TemplateHolder { LoadCounter = "${CORE_CLAN}", PlayerName = "x", Race = "", Team = "", Handicap = "" },
                Resolvers = new ISlotVariablesResolver[]
                {
                    new WebVariableResolver(null, null) { Prefix = "WEB", SourceUrl = $"http://127.0.0.1:{http.Port}/stats?name=$CORE_PLAYER_NAME&clan=$CORE_CLAN" },
                    conditions
                }
            };
            ScriptedGameServer.Send(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.SlotInfo,
                BitConverter.GetBytes((ushort)ScriptedGameServer.Slots.Length), ScriptedGameServer.Slots);
            ScriptedGameServer.Send(remote, HeaderConstants.Gps, (byte)GpsTypes.CysalixSlotsBindVariables, BindVariables(0, "CLAN", "Orcs"));
            ScriptedGameServer.Send(remote, HeaderConstants.Gps, (byte)GpsTypes.CysalixSlotsInit, init.Assembly());

            var cells = new Dictionary<(byte, byte), string>();
            ReadCellsUntil(client, cells, () => cells.GetValueOrDefault(((byte)2, (byte)1)) == "Tester [gold] high" && cells.ContainsKey((2, 2)) && cells.ContainsKey((2, 4)));
            Assert.Equal("Orcs", cells[(2, 0)]);
            Assert.Equal("?", cells[(2, 2)]);
            // An empty placeholder stays as written and the rest is still filled.
            Assert.Equal("${} Tester", cells[(2, 4)]);
            Assert.False(cells.ContainsKey((2, 3)), "a column empty in both templates is not sent");
            Assert.Equal("/stats?name=Tester&clan=Orcs", http.NextRequest());
            // The lobby's last slot info follows the cells so that the client redraws the rows.
            Assert.Equal(ScriptedGameServer.Slots.Length + 2, TestClient.Read(client, W3GsTypes.SlotInfo).Paylaod.Length);

            // A variable bound later for the player redraws its row and fetches the changed URL.
            ScriptedGameServer.Send(remote, HeaderConstants.Gps, (byte)GpsTypes.CysalixSlotsBindVariables, BindVariables(2, "CLAN", "Humans"));
            ReadCellsUntil(client, cells, () => cells[(2, 0)] == "Humans");
            Assert.Equal("/stats?name=Tester&clan=Humans", http.NextRequest());
            Assert.Equal("Tester [gold] high", cells[(2, 1)]);
        }

        [Fact]
        public void ConditionFromServerBytesPicksFirstOperationThatHoldsElseDefault()
        {
            // default\0, count, then per operation: name\0, operation byte, value\0, result\0
            var condition = new EnumCondition();
            condition.Parse(Encoding.UTF8.GetBytes("low\0\u0003LEVEL\0\u0008-1\0above\0NAME\0\u0001ALICE\0alice\0FLAGS\0\u000A3\0all\0"));
            Assert.Equal("above", condition.Evaluate(2, new FixedVariables { ["LEVEL"] = "-0.5", ["NAME"] = "Alice" }));
            Assert.Equal("alice", condition.Evaluate(2, new FixedVariables { ["LEVEL"] = "-1.5", ["NAME"] = "alice" }));
            Assert.Equal("all", condition.Evaluate(2, new FixedVariables { ["LEVEL"] = "x", ["FLAGS"] = "7" }));
            Assert.Equal("low", condition.Evaluate(2, new FixedVariables { ["FLAGS"] = "6" }));
        }

        private sealed class FixedVariables : Dictionary<string, string>, ISlotVariablesResolver
        {
            public event VariablesUpdatedDelegate Updated { add { } remove { } }
            public string Prefix => "";
            public VariableResolversEnum Type => VariableResolversEnum.Unknown;
            public string ResolveVariable(byte playerId, string variableName) => TryGetValue(variableName, out var value) ? value : null;
            public IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId) => this;
        }
    }
}
