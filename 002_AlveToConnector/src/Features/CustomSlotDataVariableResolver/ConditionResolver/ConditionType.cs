/*
 * Byte-sized condition kind with only Enum (0x01), so default(ConditionType), which is 0, has no
 * name.
 */
namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    public enum ConditionType : byte
    {
        Enum = 0x01,
    }
}
