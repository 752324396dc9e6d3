/*
 * Byte-backed resolver kinds: Unknown is 0, Web 1, Condition 2.
 */
namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    public enum VariableResolversEnum :byte
    {
        Unknown,
        Web, 
        Condition
    }
}
