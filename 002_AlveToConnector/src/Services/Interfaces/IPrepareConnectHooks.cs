/*
 * Outcome callbacks for preparing a connection: success receives the proxy service, while reject
 * and exception receive both sockets plus the reject object or exception.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Packets;
using System;

namespace AlveTo.Connector.Services.Interfaces
{
    public interface IPrepareConnectHooks
    {
        void OnSuccess(ConnectorProxyService connectorProxyService);

        void OnReject(WarcraftIIISocket localSocket, WarcraftIIISocket remoteSocket, object rejectJoin);

        void OnException(WarcraftIIISocket localSocket, WarcraftIIISocket remoteSocket, Exception exception);
    }
}
