#region

#endregion

using AlveTo.Connector.Models.Enums;

namespace AlveTo.Connector.Services.Interfaces
{
    public enum
        DisconnectContinueAction
    {
        /// <summary>
        /// Dispose carries on the normal teardown; None leaves it to the hook.
        /// </summary>
        Dispose, None
    }

    // Disconnect hooks to override disconnect behavior
    public interface IDisconnectHook
    {
        public DisconnectContinueAction OnDisconnect(Source source);
    }
}
