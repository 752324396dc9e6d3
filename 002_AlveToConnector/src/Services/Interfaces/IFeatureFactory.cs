/*
 * Creates an IFeature for a ConnectorProxyService, identified by an unsigned FeatureFlag value.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Services.Interfaces
{
    public interface IFeatureFactory
    {
        uint FeatureFlag { get; }
        IFeature CreateFeature(ConnectorProxyService connectorProxy);
    }
}
