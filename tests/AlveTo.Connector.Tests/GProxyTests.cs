using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class GProxyTests
    {
        private static readonly byte[] ActionA = { 0, 0, 0, 0, 0xA }, ActionB = { 0, 0, 0, 0, 0xB }, ActionC = { 0, 0, 0, 0, 0xC };

        /// <summary>
        /// The server side of a join through a connector with GProxy, played into the game after
        /// answering GProxy's init with the reconnect port.
        /// </summary>
        private static WarcraftIIISocket StartGame(ScriptedGameServer server, TcpListener reconnectListener, WarcraftIIISocket client)
        {
            var remote = server.AcceptJoin();
            Assert.Equal(GProxy.FeatureId, server.Init.EnabledFeatures);
            var init = new GpscInit();
            init.Parse(ScriptedGameServer.Read(remote, HeaderConstants.Gps, (byte)GpsTypes.Init).Paylaod);
            Assert.Equal(1u, init.Version);
            remote.WritePacket(new GpssInit
            {
                ReconnectPort = (ushort)((IPEndPoint)reconnectListener.LocalEndpoint).Port, PlayerId = 2, ReconnectKey = 0xC0FFEE, NumEmptyActions = 1
            }.ToPacket());
            ReadChat(client, "120 second buffer");
            LobbyStateTests.Relay(remote, client, W3GsTypes.CountdownStart);
            LobbyStateTests.Relay(remote, client, W3GsTypes.GameLoadedOthers, new byte[] { 1 });
            return remote;
        }

        /// <summary>
        /// Lets the client send actions A, B and C in the game, acknowledges A and drops the
        /// server side. Returns the socket of the connector's reconnect.
        /// </summary>
        private static WarcraftIIISocket PlayAndDrop(ScriptedGameServer server, TcpListener reconnectListener, WarcraftIIISocket client)
        {
            using var remote = StartGame(server, reconnectListener, client);
            foreach (var action in new[] { ActionA, ActionB, ActionC })
            {
                client.WritePacket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.OutgoingAction, action));
                Assert.Equal(action, ScriptedGameServer.Read(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.OutgoingAction).Paylaod);
            }
            // Counters start at 1: acknowledging 2 confirms A.
            remote.WritePacket(new GpsAck { LastPacket = 2 }.ToPacket());
            remote.Dispose();
            ReadChat(client, "Disconnected from remote host");

            var accept = reconnectListener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(10_000), "the connector did not reconnect");
            var resumed = new WarcraftIIISocket(accept.Result) { ReceiveTimeout = 10_000 };
            var reconnect = new GpscReconnect();
            reconnect.Parse(ScriptedGameServer.Read(resumed, HeaderConstants.Gps, (byte)GpsTypes.Reconnect).Paylaod);
            // The host's PLAYERINFO, the countdown and the loaded packet came from the server.
            Assert.Equal(((byte)2, 0xC0FFEEu, 4u), (reconnect.PlayerId, reconnect.ReconnectKey, reconnect.LastPacket));
            return resumed;
        }

        /// <summary>
        /// Reads the connector's chat messages to the client until one holds the text.
        /// </summary>
        private static void ReadChat(WarcraftIIISocket client, string text)
        {
            var chat = new W3gsChatFromHost();
            do
            {
                var packet = TestClient.Read(client, W3GsTypes.ChatFromHost);
                Assert.NotNull(packet);
                chat.Parse(packet.Paylaod);
            } while (!chat.Message.Contains(text));
        }

        [Fact]
        public void DroppedServerIsResumedOnReconnectPortWithUnacknowledgedPackets()
        {
            using var server = new ScriptedGameServer();
            var reconnectListener = new TcpListener(IPAddress.Loopback, 0);
            reconnectListener.Start();
            var noProxy = new TcpListener(IPAddress.Loopback, 0);
            noProxy.Start();
            noProxy.Stop();
            // SOCKS for HTTP only: the reconnect goes direct, as the join does.
            using var connector = new Connector(new Settings
            {
                HostPort = 0,
                SocksOptions = new SocksOptions { SocksHost = "127.0.0.1", SocksPort = (ushort)((IPEndPoint)noProxy.LocalEndpoint).Port, HttpRequestsViaSocks = true }
            });
            connector.EnabledFeatures.Add(new GProxyFactory());
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            try
            {
                using var resumed = PlayAndDrop(server, reconnectListener, client);
                // The server got A and B before the drop: only C is sent again.
                ScriptedGameServer.Send(resumed, HeaderConstants.Gps, (byte)GpsTypes.Reconnect, BitConverter.GetBytes(3u));
                Assert.Equal(ActionC, ScriptedGameServer.Read(resumed, HeaderConstants.W3Gs, (byte)W3GsTypes.OutgoingAction).Paylaod);

                LobbyStateTests.Relay(resumed, client, W3GsTypes.PingFromHost, new byte[4]);
                client.WritePacket(new WarcraftIIIPacket(HeaderConstants.W3Gs, (byte)W3GsTypes.OutgoingKeepAlive, new byte[5]));
                ScriptedGameServer.Read(resumed, HeaderConstants.W3Gs, (byte)W3GsTypes.OutgoingKeepAlive);
                Assert.Single(connector.GetConnections());
            }
            finally
            {
                reconnectListener.Stop();
            }
        }

        [Fact]
        public void RejectedReconnectEndsTheConnection()
        {
            using var server = new ScriptedGameServer();
            var reconnectListener = new TcpListener(IPAddress.Loopback, 0);
            reconnectListener.Start();
            using var connector = new Connector(new Settings { HostPort = 0 });
            connector.EnabledFeatures.Add(new GProxyFactory());
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            try
            {
                using var resumed = PlayAndDrop(server, reconnectListener, client);
                ScriptedGameServer.Send(resumed, HeaderConstants.Gps, (byte)GpsTypes.Reject, BitConverter.GetBytes(5u));
                ReadChat(client, "Reconnect rejected. Reason 5");
                // "Connected . . ." may still follow, as the new socket's reader starts before it is
                // sent; no new attempt may.
                for (var extra = TestClient.Read(client, W3GsTypes.ChatFromHost); extra != null; extra = TestClient.Read(client, W3GsTypes.ChatFromHost))
                {
                    var chat = new W3gsChatFromHost();
                    chat.Parse(extra.Paylaod);
                    Assert.DoesNotContain("Try reconnect", chat.Message);
                }
                Assert.True(SpinWait.SpinUntil(() => connector.GetConnections().Length == 0, 5000), "connection not removed after reject");
                while (resumed.ReadPacket() != null)
                {
                }
            }
            finally
            {
                reconnectListener.Stop();
            }
        }

        [Fact]
        public void ClientLeaveInGameReachesServerAndIsNotReportedAsLost()
        {
            using var server = new ScriptedGameServer();
            var reconnectListener = new TcpListener(IPAddress.Loopback, 0);
            using var connector = new Connector(new Settings { HostPort = 0 });
            connector.EnabledFeatures.Add(new GProxyFactory());
            // The leave races the end of the connection: some rounds catch a lost one
            for (int round = 0; round < 12; round++)
            {
                // The countdown unregisters the game
                var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
                using var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
                using var remote = StartGame(server, reconnectListener, client);
                client.WritePacket(new W3gsLeaveGame { Reason = 8 }.ToPacket());
                WarcraftIIIPacket packet;
                var sent = new System.Collections.Generic.List<WarcraftIIIPacket>();
                while ((packet = remote.ReadPacket()) != null)
                {
                    if (packet.HeaderConstant == HeaderConstants.W3Gs)
                    {
                        sent.Add(packet);
                    }
                }
                var leave = Assert.Single(sent);
                Assert.True(leave.IsType(W3GsTypes.LeaveGame));
                Assert.Equal(8u, BitConverter.ToUInt32(leave.Paylaod));
            }
        }
    
        [Fact]
        public void ClientDroppedInGameIsReportedToServerAsLost()
        {
            using var server = new ScriptedGameServer();
            var reconnectListener = new TcpListener(IPAddress.Loopback, 0);
            using var connector = new Connector(new Settings { HostPort = 0 });
            connector.EnabledFeatures.Add(new GProxyFactory());
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            using var remote = StartGame(server, reconnectListener, client);
            client.Dispose();

            var chat = new W3gsChatToHost();
            chat.Parse(ScriptedGameServer.Read(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.ChatToHost).Paylaod);
            Assert.Equal(("Local socket closed!!!", (byte)2, (byte)1), (chat.Message, chat.FromPlayerId, Assert.Single(chat.ToPlayerIds)));
            var leave = ScriptedGameServer.Read(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.LeaveGame);
            Assert.Equal(7u, BitConverter.ToUInt32(leave.Paylaod));
            Assert.True(SpinWait.SpinUntil(() => connector.GetConnections().Length == 0, 5000), "connection not removed after the client dropped");
        }
    }
}
