namespace AlveTo.Connector.Services.Interfaces
{
    public interface IFeatureFactory
    {
        /// <summary>
        /// Flag bit this factory's feature is tied to.
        /// </summary>
        public uint FeatureFlag { get; }
        public IFeature CreateFeature(ConnectorProxyService connectorProxy);
    }
}
