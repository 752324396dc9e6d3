/*
 * Callback that passes the resolver that raised it and a player id byte.
 */
namespace AlveTo.Connector.Services.Interfaces
{
    public delegate void VariablesUpdatedDelegate(ISlotVariablesResolver sender, byte playerId);
}
