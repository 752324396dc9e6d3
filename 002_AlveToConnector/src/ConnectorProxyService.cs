using AlveTo.Connector.Exceprions;
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using libc.hwid;
using MihaZupan;
using Newtonsoft.Json;
using NLog;
using System.Net.Sockets;
using System.Security.Policy;

namespace AlveTo.Connector
{
    /// <summary>
    /// Raised with the proxy service and its new state, either Created or Disposed.
    /// </summary>
    public delegate void ConnectionStateChangeDelegate(ConnectorProxyService proxyService, ConnectionState newState);

    public delegate void RegisteredGameStateChangeDelegate(LanGame lanGame, LanGameState newState);
}

namespace AlveTo.Connector.Services
{
    /// <summary>
    /// The stage a handler runs at, either before queuing or before sending.
    /// </summary>
    public enum HandlerType
    {
        PreQueue,
        PreSend
    }

}
