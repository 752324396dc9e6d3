using AlveTo.Connector.Exceprions;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Lan;
using AlveTo.Connector.Models.Packets;
using Makaretu.Dns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class ConnectorAdvertTests
    {
        [Fact]
        public void BroadcastGameIsAdvertisedForEnabledVersionsUntilUnregistered()
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            udp.Client.ReceiveTimeout = 5000;
            using var connector = new Connector(new Settings { HostPort = 0 })
            {
                BroadcastEndPoint = (IPEndPoint)udp.Client.LocalEndPoint,
                EnabledUdpVersions = new List<string> { "1.26" }
            };
            var events = new List<(LanGame, LanGameState)>();
            connector.RegisteredGameStateChanged += (g, s) => events.Add((g, s));

            var hidden = connector.RegisterGame(TestClient.Game(6200, 1, 2, "1.31"));
            var shown = connector.RegisterGame(TestClient.Game(6200, 3, 4, "1.26"));
            Assert.Throws<GameDuplicateException>(() => connector.RegisterGame(TestClient.Game(6200, 3, 4, "1.26")));

            var seen = new List<W3gsGameInfo>();
            while (seen.Count(g => g.EntryKey == shown.LocalEntryKey) < 2)
            {
                IPEndPoint from = null;
                var data = udp.Receive(ref from);
                Assert.Equal(new byte[] { 0xF7, 0x30 }, data.Take(2));
                var info = new W3gsGameInfo();
                info.Parse(data.Skip(4).ToArray());
                seen.Add(info);
            }
            var advert = seen.First();
            Assert.Equal(shown.LocalHostCounter, advert.HostCounter);
            Assert.Equal(connector.HostPort, advert.HostPort);
            Assert.Equal("[1.26] Test game 1.26", advert.GameName);
            Assert.Equal("Maps\\Test.w3x", advert.MapPath);
            // The uptime field counts seconds since the game was created, which is just now.
            Assert.InRange(advert.UpTime, 0u, 60u);
            Assert.DoesNotContain(seen, g => g.EntryKey == hidden.LocalEntryKey);

            Assert.Same(shown, connector.UnregisterGame(shown.GameId));
            Assert.Equal((shown, LanGameState.Unregistered), events.Last());
            Thread.Sleep(300);
            while (udp.Available > 0)
            {
                IPEndPoint from = null;
                udp.Receive(ref from);
            }
            udp.Client.ReceiveTimeout = 2500;
            Assert.Throws<SocketException>(() => { IPEndPoint from = null; udp.Receive(ref from); });
            Assert.Equal(new[] { hidden }, connector.GetGames());
        }

        [Fact]
        public void MdnsGameIsAnsweredOnLoopbackWhileAnotherIsUnregistered()
        {
            // Makaretu uses loopback only when no other interface is up (a network namespace, see
            // the README); elsewhere nothing is sent and the responder is asked in-process.
            bool isolated = NetworkInterface.GetAllNetworkInterfaces().All(n => n.OperationalStatus != OperationalStatus.Up
                || n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.SupportsMulticast);
            Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>> loopback =
                nics => nics.Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            using var connector = new Connector(new Settings { HostPort = 0 }) { MdnsInterfaceFilter = loopback };
            var goneGame = TestClient.Game(6200, 3, 4, "1.33", broadcast: false);
            goneGame.GameName = "Gone game";
            var gone = (MdnsLanGame)connector.RegisterGame(goneGame);
            var lanGame = (MdnsLanGame)connector.RegisterGame(TestClient.Game(6200, 1, 2, "1.33", broadcast: false));
            connector.UnregisterGame(gone.GameId);
            var query = new Message { Questions = { new Question { Name = "_blizzard._udp.local", Type = DnsType.PTR } } };

            Message answer = null;
            if (isolated)
            {
                using var mdns = new MulticastService(loopback);
                using var found = new ManualResetEventSlim();
                mdns.AnswerReceived += (s, e) =>
                {
                    answer = e.Message;
                    found.Set();
                };
                mdns.Start();
                for (int i = 0; i < 5 && !found.IsSet; i++)
                {
                    mdns.SendQuery(query);
                    found.Wait(1000);
                }
            }
            else
            {
                answer = connector.ServiceDiscoveries.Single().NameServer.ResolveAsync(query).Result;
            }

            Assert.NotNull(answer);
            var records = answer.Answers.Concat(answer.AdditionalRecords).ToList();
            Assert.Contains(records, r => r is PTRRecord ptr && ptr.DomainName == lanGame.ServiceProfile.FullyQualifiedName);
            Assert.DoesNotContain(records, r => r is PTRRecord ptr && ptr.DomainName == gone.ServiceProfile.FullyQualifiedName);
            Assert.Contains(records, r => r is SRVRecord srv && srv.Port == connector.HostPort);
            var data = records.OfType<UnknownRecord>().Single(r => r.Type == (DnsType)66).Data;
            Assert.Equal(lanGame.ServiceProfile.Resources.OfType<UnknownRecord>().Single().Data, data);
        }
    }
}
