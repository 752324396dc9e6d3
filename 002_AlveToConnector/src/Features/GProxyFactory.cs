/*
 * Creates a GProxy feature for a connector proxy and reports GProxy's feature id as its flag.
 */
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Features
{
    public class GProxyFactory : IFeatureFactory
    {
        public uint FeatureFlag => GProxy.FeatureId;

        public IFeature CreateFeature(Services.ConnectorProxyService connectorProxy)
        {
            return new GProxy(connectorProxy);
        }
    }
}
