using AlveTo.Connector.Models.Enums;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// The hook's answer, either Dispose or None, for how a disconnect is followed up.
    /// </summary>
    public enum DisconnectContinueAction
    {
        Dispose, None
    }

    public interface IDisconnectHook
    {
        DisconnectContinueAction OnDisconnect(Source source);
    }
}
