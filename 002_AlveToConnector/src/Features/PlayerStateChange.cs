using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;

namespace AlveTo.Connector.Features
{
    /// <summary>
    /// Same shape as the player state events the web resolver listens to.
    /// </summary>
    public delegate void PlayerStateChange(byte playerId, PlayerStateType state);
}
