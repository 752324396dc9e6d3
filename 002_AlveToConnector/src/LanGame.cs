using System.Net.Sockets;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using Makaretu.Dns;

namespace AlveTo.Connector
{
    /// <summary>
    /// Raised when a LAN game is registered or unregistered.
    /// </summary>
    public delegate void RegisteredGameStateChangeDelegate(LanGame lanGame,
        LanGameState newState);
}
