#region

#endregion

namespace AlveTo.Connector.Models.Enums
{
    public enum LobbyStatus
    {
        /// <summary>
        /// Lobby, loading and game phases, numbered in that order.
        /// </summary>
        Lobby = 0,
        Loading = 1,
        Game = 2
    }
}
