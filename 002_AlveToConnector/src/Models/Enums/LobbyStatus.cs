namespace AlveTo.Connector.Models.Enums
{
    /// <summary>
    /// Declared in phase order, with values 0, 1 and 2 following that order.
    /// </summary>
    public enum LobbyStatus
    {
        Lobby,
        Loading,
        Game
    }
}
