namespace AlveTo.Connector.Models.Enums
{
    public enum LanGameState
    {
        Registered, Unregistered
    }
}
