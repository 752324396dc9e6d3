using AlveTo.Connector.Models;
using AlveTo.Connector.Utils;
using System;
using System.IO;
using System.Net.Sockets;

namespace AlveTo.Connector
{
    /// <summary>
    /// A TCP connection carrying framed packets: [header][type][u16 LE total length][payload].
    /// Writes are locked, since features write from their own threads beside the sender threads.
    /// </summary>
    public class WarcraftIIISocket : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object writeLock = new object();

        public WarcraftIIISocket(TcpClient client)
        {
            this.client = client;
            this.stream = client.GetStream();
        }

        public bool Connected => client.Connected;

        public int ReceiveTimeout
        {
            get => client.ReceiveTimeout;
            set => client.ReceiveTimeout = value;
        }

        /// <summary>
        /// Blocks until a whole packet is read; returns null when the peer closed the connection
        /// before a new packet began.
        /// </summary>
        public WarcraftIIIPacket ReadPacket()
        {
            var header = new byte[4];
            if (stream.ReadAtLeast(header, 4, false) < 4)
            {
                return null;
            }
            if (header[0] != (byte)HeaderConstants.W3Gs && header[0] != (byte)HeaderConstants.Gps)
            {
                throw new InvalidDataException($"Unknown packet header 0x{header[0]:X2}");
            }
            ushort length = BitConverter.ToUInt16(header, 2);
            if (!BitConverter.IsLittleEndian)
            {
                length = BitIntConverter.ReverseBytes(length);
            }
            if (length < 4)
            {
                throw new InvalidDataException($"Packet length {length} is shorter than its header");
            }
            var payload = new byte[length - 4];
            stream.ReadExactly(payload);
            return new WarcraftIIIPacket((HeaderConstants)header[0], header[1], payload);
        }

        public void WritePacket(WarcraftIIIPacket packet)
        {
            var data = packet.Assembly();
            lock (writeLock)
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Shuts the connection down, so a reader blocked in ReadPacket ends.
        /// </summary>
        public void Close()
        {
            try
            {
                client.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
