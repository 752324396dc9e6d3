// Stand-in for the remote game server (a W3GS lobby host) that the connector joins for the local
// game client. It listens on 127.0.0.1, reads the connector's GPS init (0xF8 0x0A) and the W3GS
// join request, answers SLOTINFOJOIN when the init came first and the join carries its host
// counter and entry key (else REJECTJOIN), then acts as a minimal lobby host: host PLAYERINFO and
// SLOTINFO, every chat to the host comes back from the host, a leave request closes the connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AlveTo.Stubs.GameServer
{
    public class GameServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly uint hostCounter;
        private readonly uint entryKey;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Token of the last init packet and name of the last join request seen.
        /// </summary>
        public string LastToken { get; private set; }
        public string LastPlayerName { get; private set; }

        public GameServer(int port, uint hostCounter, uint entryKey)
        {
            this.hostCounter = hostCounter;
            this.entryKey = entryKey;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(AcceptClients);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 6200;
            uint counter = args.Length > 1 ? uint.Parse(args[1]) : 1;
            uint key = args.Length > 2 ? uint.Parse(args[2]) : 2;
            using var server = new GameServer(port, counter, key);
            Console.WriteLine($"Game server stand-in on 127.0.0.1:{server.Port}, hostCounter {counter}, entryKey {key}. Enter ends it.");
            Console.ReadLine();
        }

        private async Task AcceptClients()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                bool initSeen = false;
                try
                {
                    while (true)
                    {
                        var header = new byte[4];
                        if (stream.ReadAtLeast(header, 4, false) < 4)
                        {
                            return;
                        }
                        var payload = new byte[BitConverter.ToUInt16(header, 2) - 4];
                        stream.ReadExactly(payload);
                        var reader = new BinaryReader(new MemoryStream(payload));
                        Console.WriteLine($"<- {header[0]:X2} {header[1]:X2} ({payload.Length} bytes)");
                        if (header[0] == 0xF8 && header[1] == 0x0A)
                        {
                            LastToken = ReadString(reader);
                            initSeen = true;
                        }
                        else if (header[0] == 0xF7 && header[1] == 0x1E)
                        {
                            uint counter = reader.ReadUInt32();
                            uint key = reader.ReadUInt32();
                            reader.ReadBytes(7);
                            LastPlayerName = ReadString(reader);
                            if (!initSeen || counter != hostCounter || key != entryKey)
                            {
                                // 0x1B: wrong entry key, 0x09: no init packet
                                Send(stream, 0x05, BitConverter.GetBytes(initSeen ? 0x1Bu : 0x09u));
                                return;
                            }
                            var slots = SlotBlock();
                            Send(stream, 0x04, Concat(BitConverter.GetBytes((ushort)slots.Length), slots, new byte[] { 2 }, SockAddr()));
                            Send(stream, 0x06, Concat(BitConverter.GetBytes(1u), new byte[] { 1 }, Encoding.UTF8.GetBytes("Host\0"), new byte[] { 1, 0 }, SockAddr(), SockAddr()));
                            Send(stream, 0x09, Concat(BitConverter.GetBytes((ushort)slots.Length), slots));
                        }
                        else if (header[0] == 0xF7 && header[1] == 0x28)
                        {
                            reader.ReadBytes(reader.ReadByte());
                            byte from = reader.ReadByte();
                            byte flag = reader.ReadByte();
                            if (flag == 0x10 || flag == 0x20)
                            {
                                var extra = flag == 0x20 ? reader.ReadBytes(4) : Array.Empty<byte>();
                                var text = reader.ReadBytes(payload.Length - (int)reader.BaseStream.Position);
                                Send(stream, 0x0F, Concat(new byte[] { 1, from, 1, flag }, extra, text));
                            }
                        }
                        else if (header[0] == 0xF7 && header[1] == 0x21)
                        {
                            return;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Two slots (host pid 1, joining player pid 2), seed, layout and player slot count.
        /// </summary>
        private static byte[] SlotBlock()
        {
            return Concat(new byte[] { 2 },
                new byte[] { 1, 100, 2, 0, 0, 0, 0x60, 1, 100 },
                new byte[] { 2, 100, 2, 0, 1, 1, 0x60, 1, 100 },
                BitConverter.GetBytes(12345u), new byte[] { 0, 2 });
        }

        private static byte[] SockAddr()
        {
            return new byte[] { 2, 0, 0, 0, 127, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        private static string ReadString(BinaryReader reader)
        {
            var bytes = new List<byte>();
            byte b;
            while ((b = reader.ReadByte()) != 0)
            {
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Send(NetworkStream stream, byte type, byte[] payload)
        {
            stream.Write(Concat(new byte[] { 0xF7, type }, BitConverter.GetBytes((ushort)(payload.Length + 4)), payload));
            Console.WriteLine($"-> F7 {type:X2} ({payload.Length} bytes)");
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (var part in parts)
            {
                stream.Write(part);
            }
            return stream.ToArray();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
