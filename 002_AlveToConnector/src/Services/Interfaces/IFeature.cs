/*
 * Marks a feature, which exposes only an integer Order property.
 */
namespace AlveTo.Connector.Services.Interfaces
{
    public interface IFeature
    {
        int Order { get; }
    }
}
