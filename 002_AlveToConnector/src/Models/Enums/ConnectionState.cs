namespace AlveTo.Connector.Models.Enums
{
    /// <summary>
    /// The new state passed to ConnectionStateChangeDelegate for a proxy service.
    /// </summary>
    public enum ConnectionState
    {
        Created, Disposed
    }
}
