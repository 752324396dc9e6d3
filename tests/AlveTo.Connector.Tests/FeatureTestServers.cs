using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace AlveTo.Connector.Tests
{
    /// <summary>
    /// The remote lobby host for feature tests: takes the connector's init and join request,
    /// answers SLOTINFOJOIN (host pid 1, joining player pid 2) and host PLAYERINFO, then leaves
    /// the connection to the test.
    /// </summary>
    sealed class ScriptedGameServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public SyroNiaInit Init { get; } = new SyroNiaInit();

        /// <summary>
        /// The slot block of SLOTINFOJOIN and SLOTINFO: two slots, seed, layout, player slots.
        /// </summary>
        public static readonly byte[] Slots = Concat(new byte[] { 2 }, new byte[] { 1, 100, 2, 0, 0, 0, 0x60, 1, 100 },
            new byte[] { 2, 255, 2, 0, 1, 1, 0x60, 1, 100 }, BitConverter.GetBytes(1u), new byte[] { 0, 2 });

        public ScriptedGameServer()
        {
            listener.Start();
        }

        public WarcraftIIISocket AcceptJoin()
        {
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(10_000), "the connector did not connect");
            var socket = new WarcraftIIISocket(accept.Result) { ReceiveTimeout = 10_000 };
            Init.Parse(Read(socket, HeaderConstants.Gps, (byte)GpsTypes.SyroNiaInit).Paylaod);
            Read(socket, HeaderConstants.W3Gs, (byte)W3GsTypes.ReqJoin);
            var sockAddr = new byte[] { 2, 0, 0, 0, 127, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            Send(socket, HeaderConstants.W3Gs, (byte)W3GsTypes.SlotInfoJoin,
                BitConverter.GetBytes((ushort)Slots.Length), Slots, new byte[] { 2 }, sockAddr);
            Send(socket, HeaderConstants.W3Gs, (byte)W3GsTypes.PlayerInfo,
                BitConverter.GetBytes(1u), new byte[] { 1 }, Encoding.UTF8.GetBytes("Host\0"), new byte[] { 1, 0 }, sockAddr, sockAddr);
            return socket;
        }

        public static WarcraftIIIPacket Read(WarcraftIIISocket socket, HeaderConstants header, byte type)
        {
            WarcraftIIIPacket packet;
            do
            {
                packet = socket.ReadPacket();
                Assert.NotNull(packet);
            } while (packet.HeaderConstant != header || packet.Type != type);
            return packet;
        }

        public static void Send(WarcraftIIISocket socket, HeaderConstants header, byte type, params byte[][] parts)
        {
            socket.WritePacket(new WarcraftIIIPacket(header, type, Concat(parts)));
        }

        public static byte[] Concat(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (var part in parts)
            {
                stream.Write(part);
            }
            return stream.ToArray();
        }

        public void Dispose() => listener.Stop();
    }

    /// <summary>
    /// An HTTP/1.1 server on loopback that answers every request with one body and content type
    /// and records the request targets.
    /// </summary>
    sealed class LoopbackHttpServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        private readonly BlockingCollection<string> requests = new BlockingCollection<string>();

        public string NextRequest()
        {
            Assert.True(requests.TryTake(out var target, 10_000), "no HTTP request came");
            return target;
        }

        public LoopbackHttpServer(string contentType, byte[] body)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    for (int b; !head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0;)
                    {
                        head.Append((char)b);
                    }
                    requests.Add(head.ToString().Split(' ')[1]);
                    stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: {contentType}\r\n" +
                        $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                }
            });
        }

        public void Dispose() => listener.Stop();
    }
}
