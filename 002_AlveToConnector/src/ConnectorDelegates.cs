/*
 * Declares callbacks for a ConnectorProxyService changing ConnectionState and for a LanGame
 * changing registration state, each receiving the subject and its new state.
 */
using AlveTo.Connector.Exceprions;
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector
{
    public delegate void ConnectionStateChangeDelegate(ConnectorProxyService proxyService, ConnectionState newState);

    public delegate void RegisteredGameStateChangeDelegate(LanGame lanGame, LanGameState newState);
}
