/*
 * Connection lifecycle states with explicit values: Created 0, Disposed 1.
 */
namespace AlveTo.Connector.Models.Enums
{
    public enum ConnectionState
    {
        Created = 0, Disposed = 1
    }
}
