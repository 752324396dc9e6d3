namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Order ranks features relative to each other.
    /// </summary>
    public interface IFeature
    {
        int Order { get; }
    }
}
