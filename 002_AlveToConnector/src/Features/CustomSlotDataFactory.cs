/*
 * Creates a CustomSlotData feature for a connector proxy under CustomSlotData's feature flag. Each
 * new instance gets the client slot initializer held at that moment, so changing the property
 * later affects only features created afterwards.
 */
namespace AlveTo.Connector.Features
{
    public class CustomSlotDataFactory : AlveTo.Connector.Services.Interfaces.IFeatureFactory
    {
        public uint FeatureFlag => CustomSlotData.FeatureId;

        public ClientSlotInitializer ClientSlotInitializer { get; set; }

        public CustomSlotDataFactory(ClientSlotInitializer clientSlotInitializer)
        {
            this.ClientSlotInitializer = clientSlotInitializer;
        }

        public Services.Interfaces.IFeature CreateFeature(Services.ConnectorProxyService connectorProxy)
        {
            return new CustomSlotData(connectorProxy, this.ClientSlotInitializer);
        }
    }
}
