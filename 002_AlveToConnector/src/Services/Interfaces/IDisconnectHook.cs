using AlveTo.Connector.Models.Enums;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// The hook's answer, either Dispose or None, for how a disconnect is followed up.
    /// </summary>
    public enum DisconnectContinueAction
    {
        /// <summary>
        /// Dispose carries on the normal teardown; None leaves it to the hook.
        /// </summary>
        Dispose, None
    }

    // Disconnect hooks to override disconnect behavior
    public interface IDisconnectHook
    {
        DisconnectContinueAction OnDisconnect(Source source);
    }
}
