/*
 * Message types that each carry one state change: a registration result, a settings change, the
 * launched game version, the connector's ready state, and a ConnectorGameAction paired with the
 * LanGame it concerns.
 */
using AlveTo.Connector.Models;
using AlveTo.GameLauncher.Models;

namespace AlveTo.Gui.Models.Messages
{
    /// <summary>
    /// The elevated copy's answer to a register or unregister link.
    /// </summary>
    public class RegisterStateMessage
    {
        public bool Result { get; set; }
    }

    public class SettingsUpdatedMessage
    {
    }

    public class GameLauncherLaunchStateMessage
    {
        public IVersion CurrentLaunchedVersion { get; set; }
    }

    public class ConnectorReadyStateMessage
    {
        public bool NewState { get; set; }
    }

    internal class ConnectorGameMessage
    {
        public ConnectorGameAction Action { get; set; }
        public LanGame Game { get; set; }
    }
}
