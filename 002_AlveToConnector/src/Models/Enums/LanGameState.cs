/*
 * Registration states passed with a LanGame to RegisteredGameStateChangeDelegate.
 */
namespace AlveTo.Connector.Models.Enums
{
    public enum LanGameState
    {
        Registered, Unregistered
    }
}
