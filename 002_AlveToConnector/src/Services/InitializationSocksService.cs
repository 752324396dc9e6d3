/*
 * Performs the SOCKS5 client handshake over a fresh TcpClient: connect to the proxy, offer
 * authentication methods, send username and password if the proxy picks that, send a CONNECT for
 * the target host and port, then read off the rest of the reply so the returned client's stream
 * starts with the target's own data. Any failure disposes the client and rethrows.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTo.Connector.Services
{
    /// <summary>
    /// Opens a TCP connection through a SOCKS5 proxy (CONNECT), with the username and password of
    /// the connector's SocksOptions when they are set.
    /// </summary>
    public class InitializationSocksService
    {
        private readonly Connector connector;
        private readonly string socksHost;
        private readonly ushort socksPort;

        public InitializationSocksService(Connector connector, string socksHost, ushort socksPort)
        {
            this.connector = connector;
            this.socksHost = socksHost;
            this.socksPort = socksPort;
        }

        public async Task<TcpClient> ConnectBySocks(string host, ushort port, CancellationToken cancellationToken)
        {
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(socksHost, socksPort, cancellationToken);
                var stream = client.GetStream();
                var options = connector?.Settings?.SocksOptions;
                // Credentials are offered only with a non-empty username; the password may be
                // empty.
                bool withPassword = !string.IsNullOrEmpty(options?.SocksUsername);

                // Greeting: version 5, the method count, then 0 (no authentication) and, with
                // credentials, 2 (username/password).
                await stream.WriteAsync(withPassword ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, cancellationToken);
                var method = await Read(stream, 2, cancellationToken);
                // The proxy answers version and chosen method; method 2 is accepted only if it was
                // offered.
                if (method[0] != 5 || (method[1] != 0 && !(withPassword && method[1] == 2)))
                {
                    throw new IOException($"SOCKS5 proxy refused the authentication methods (0x{method[1]:X2})");
                }
                if (method[1] == 2)
                {
                    var user = Encoding.UTF8.GetBytes(options.SocksUsername);
                    var password = Encoding.UTF8.GetBytes(options.SocksPassword ?? "");
                    var auth = new MemoryStream();
                    // Sub-negotiation: version 1, then the username and the password, each after a
                    // one-byte length.
                    auth.WriteByte(1);
                    auth.WriteByte((byte)user.Length);
                    auth.Write(user);
                    auth.WriteByte((byte)password.Length);
                    auth.Write(password);
                    await stream.WriteAsync(auth.ToArray(), cancellationToken);
                    if ((await Read(stream, 2, cancellationToken))[1] != 0)
                    {
                        throw new IOException("SOCKS5 proxy refused the username and password");
                    }
                }

                var request = new MemoryStream();
                // Request header: version 5, command 1 (CONNECT), reserved 0; the address type
                // follows: 1 IPv4, 4 IPv6, 3 domain name with a length byte.
                request.Write(new byte[] { 5, 1, 0 });
                if (IPAddress.TryParse(host, out var address))
                {
                    request.WriteByte(address.AddressFamily == AddressFamily.InterNetworkV6 ? (byte)4 : (byte)1);
                    request.Write(address.GetAddressBytes());
                }
                else
                {
                    var name = Encoding.ASCII.GetBytes(host);
                    request.WriteByte(3);
                    request.WriteByte((byte)name.Length);
                    request.Write(name);
                }
                // Port in network byte order: 6112 (0x17E0) is written as 0x17, 0xE0.
                request.WriteByte((byte)(port >> 8));
                request.WriteByte((byte)port);
                await stream.WriteAsync(request.ToArray(), cancellationToken);

                var reply = await Read(stream, 4, cancellationToken);
                if (reply[1] != 0)
                {
                    throw new IOException($"SOCKS5 proxy refused the connection to {host}:{port} (0x{reply[1]:X2})");
                }
                // The bound address the proxy reports is read and left unused.
                int addressLength = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : (await Read(stream, 1, cancellationToken))[0];
                // Skips the address plus two port bytes: 4 for type 1, 16 for type 4, otherwise
                // the length byte read just before.
                await Read(stream, addressLength + 2, cancellationToken);
                return client;
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        private static async Task<byte[]> Read(NetworkStream stream, int count, CancellationToken cancellationToken)
        {
            var buffer = new byte[count];
            // ReadExactlyAsync waits for all count bytes and throws if the stream ends first, so a
            // short reply fails the handshake.
            await stream.ReadExactlyAsync(buffer, cancellationToken);
            return buffer;
        }
    }
}
