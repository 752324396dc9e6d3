#region

#endregion


namespace AlveTo.Connector.Models.Enums
{
    /// <summary>
    /// Where a packet or disconnect came from.
    /// </summary>
    public enum Source
    {
        Local, Remote, Plugin
    }
}
