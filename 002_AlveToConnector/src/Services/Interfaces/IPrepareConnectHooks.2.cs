using System;
using System.Net.Sockets;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Callbacks for the outcome of preparing a connection.
    /// </summary>
    public interface IPrepareConnectHooks
    {
        public void OnSuccess(ConnectorProxyService connectorProxyService);
        public void OnReject(WarcraftIIISocket localSocket, WarcraftIIISocket remoteSocket, object rejectJoin);
        public void OnException(WarcraftIIISocket localSocket,
            WarcraftIIISocket remoteSocket, Exception exception);
    }
}
