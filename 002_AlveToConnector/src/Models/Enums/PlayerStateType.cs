/*
 * Join and leave events; WebVariableResolver fetches on Joined, clears on Left.
 */
namespace AlveTo.Connector.Models.Enums
{
    public enum PlayerStateType
    {
        Joined, Left
    }
}
