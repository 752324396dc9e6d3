using AlveTo.Connector.Models;

namespace AlveTo.Connector.Models.Enums
{
    /// <summary>
    /// Only joins and leaves are reported; a leave clears all data kept for the player.
    /// </summary>
    public enum PlayerStateType
    {
        Joined,
        Left
    }
}
