using AlveTo.Connector.Models;
using AlveTo.Connector.Utils;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace AlveTo.Connector.Tests
{
    public class PacketRuleTests
    {
        [Fact]
        public void StatStringEncodingHasNoZeroAndDecodesBack()
        {
            Assert.Equal(new byte[] { 0x05, 0x01, 0x01, 0x03 }, StatStringUtils.Encode(new byte[] { 0, 1, 2 }));
            var data = Enumerable.Range(0, 20).Select(i => (byte)(i * 37)).ToArray();
            var encoded = StatStringUtils.Encode(data);
            Assert.DoesNotContain((byte)0, encoded);
            Assert.Equal(23, encoded.Length);
            Assert.Equal(data, StatStringUtils.Decode(encoded));
        }

        [Fact]
        public void SocketReadsFramedPacketsAndEndsAtClose()
        {
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var sender = new TcpClient();
            sender.Connect((IPEndPoint)listener.LocalEndpoint);
            using var socket = new WarcraftIIISocket(listener.AcceptTcpClient()) { ReceiveTimeout = 5000 };
            var raw = sender.GetStream();

            var packet = new WarcraftIIIPacket(HeaderConstants.Gps, 0x0A, new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 0xF8, 0x0A, 7, 0, 1, 2, 3 }, packet.Assembly());
            raw.Write(packet.Assembly(), 0, 3);
            raw.Flush();
            raw.Write(packet.Assembly(), 3, 4);
            raw.Write(new byte[] { 0xF7, 0x01, 4, 0 });
            var read = socket.ReadPacket();
            Assert.Equal((HeaderConstants.Gps, (byte)0x0A), (read.HeaderConstant, read.Type));
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Paylaod);
            Assert.Empty(socket.ReadPacket().Paylaod);

            raw.Write(new byte[] { 0xF7, 0x0F, 9, 0, 1 });
            sender.Client.Shutdown(SocketShutdown.Send);
            Assert.Throws<EndOfStreamException>(() => socket.ReadPacket());
        }

        [Fact]
        public void NullTerminatedStringsAreUtf8AndStopAtTheEnd()
        {
            var reader = new BinaryReader(new MemoryStream(Encoding.UTF8.GetBytes("Привет\0\0ab")));
            Assert.Equal("Привет", reader.ReadNullTerminated());
            Assert.Equal("", reader.ReadNullTerminated());
            Assert.Throws<EndOfStreamException>(() => reader.ReadNullTerminated());
        }
    }
}
