namespace AlveTo.Connector.Models.Enums
{
    public enum ConnectionState
    {
        /// <summary>
        /// Explicit numbers; keep them stable if they are stored or compared.
        /// </summary>
        Created = 0, Disposed = 1
    }
}
