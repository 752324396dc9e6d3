/*
 * Checks the connector's HTTP map download end to end: a local game client joins through the
 * connector, the scripted server sends a map link and a download start, and the test reads what
 * the connector makes of the HTTP response. A binary response must reach the client as ordered map
 * parts whose CRC-32 matches the bytes served. A response with the wrong content type must instead
 * be reported back to the server. JoinAndStartDownload does the shared setup, and Crc32 recomputes
 * the checksum each part header carries.
 */
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class MapDownloadTests
    {
        /// <summary>
        /// Joins through a connector with the map downloader, then the server sends its map link
        /// and STARTDOWNLOAD.
        /// </summary>
        private static (WarcraftIIISocket client, WarcraftIIISocket server) JoinAndStartDownload(
            Connector connector, ScriptedGameServer server, LoopbackHttpServer http, uint size)
        {
            // The downloader feature is added before the game is registered and joined, and the
            // assertion below checks that the server's init packet announces its feature id.
            connector.EnabledFeatures.Add(new HttpMapDownloaderFactory());
            var lanGame = connector.RegisterGame(TestClient.Game(server.Port, 111, 222));
            var client = TestClient.Join(connector, lanGame.LocalHostCounter, lanGame.LocalEntryKey);
            var remote = server.AcceptJoin();
            Assert.Equal(HttpMapDownloader.FeatureId, server.Init.EnabledFeatures);
            // The link is a NUL-terminated UTF-8 string followed by the map size in BitConverter
            // byte order.
            ScriptedGameServer.Send(remote, HeaderConstants.Gps, (byte)GpsTypes.CysalixDownloadMapLink,
                Encoding.UTF8.GetBytes($"http://127.0.0.1:{http.Port}/maps/test.w3x\0"), BitConverter.GetBytes(size));
            ScriptedGameServer.Send(remote, HeaderConstants.W3Gs, (byte)W3GsTypes.StartDownload, new byte[] { 1, 0, 0, 0, 2 });
            return (client, remote);
        }

        [Fact]
        public void MapFromHttpServerReachesClientAsMapPartsWithMatchingCrc()
        {
            var map = new byte[3500];
            new Random(7).NextBytes(map);
            using var http = new LoopbackHttpServer("application/octet-stream", map);
            using var server = new ScriptedGameServer();
            using var connector = new Connector(new Settings { HostPort = 0 });
            var (client, remote) = JoinAndStartDownload(connector, server, http, (uint)map.Length);
            using (client)
            using (remote)
            {
                var received = new MemoryStream();
                // Each pass reads one part, and the loop ends once the part sizes add up to the
                // map size; with full parts, 3500 bytes arrive as 1400 + 1400 + 700.
                while (received.Length < map.Length)
                {
                    var reader = new BinaryReader(new MemoryStream(TestClient.Read(client, W3GsTypes.MapPart).Paylaod));
                    Assert.Equal(2, reader.ReadByte());
                    Assert.Equal(1, reader.ReadByte());
                    Assert.Equal(1u, reader.ReadUInt32());
                    // The offset field must equal the bytes received so far, so parts have to come
                    // in order with no gap or overlap.
                    Assert.Equal((uint)received.Length, reader.ReadUInt32());
                    uint crc = reader.ReadUInt32();
                    // Asking for one byte more than the limit lets the range check catch a part
                    // longer than 1400 bytes instead of quietly cutting it short.
                    var data = reader.ReadBytes(1400 + 1);
                    Assert.InRange(data.Length, 1, 1400);
                    Assert.Equal(Crc32(data), crc);
                    received.Write(data);
                }
                Assert.Equal(map, received.ToArray());
                // The HTTP server recorded the request, so this also checks the path taken from
                // the link.
                Assert.Equal("/maps/test.w3x", http.NextRequest());
            }
        }

        [Fact]
        public void MapServedWithWrongContentTypeIsReportedToServer()
        {
            using var http = new LoopbackHttpServer("text/html", new byte[10]);
            using var server = new ScriptedGameServer();
            using var connector = new Connector(new Settings { HostPort = 0 });
            var (client, remote) = JoinAndStartDownload(connector, server, http, 10);
            using (client)
            using (remote)
            {
                var report = ScriptedGameServer.Read(remote, HeaderConstants.Gps, (byte)GpsTypes.CysalixHttpDownloadInterestStateChange);
                Assert.Equal(new byte[] { 1 }, report.Paylaod);
            }
        }

        /// <summary>
        /// Bitwise CRC-32 (reflected polynomial 0xEDB88320), as the map part header carries it.
        /// </summary>
        private static uint Crc32(byte[] data)
        {
            // Starts from all ones and inverts at the end; for the ASCII text 123456789 this gives
            // the standard check value 0xCBF43926.
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
