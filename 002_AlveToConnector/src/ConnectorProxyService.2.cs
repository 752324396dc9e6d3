#region

#endregion

using AlveTo.Connector.Features;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using System.Collections.Concurrent;

namespace AlveTo.Connector
{
    /// <summary>
    /// Raised when a proxy service moves to a new connection state.
    /// </summary>
    public delegate void ConnectionStateChangeDelegate(
        ConnectorProxyService proxyService, ConnectionState newState);
}
