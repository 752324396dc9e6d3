/*
 * Lobby, loading and game phases, explicitly numbered 0 to 2.
 */
namespace AlveTo.Connector.Models.Enums
{
    public enum LobbyStatus
    {
        Lobby = 0,
        Loading = 1,
        Game = 2
    }
}
