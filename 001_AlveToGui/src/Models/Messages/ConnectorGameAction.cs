/*
 * Internal enum with Added (0) and Removed (1) for game change messages.
 */
namespace AlveTo.Gui.Models.Messages
{
    internal enum ConnectorGameAction
    {
        Added,
        Removed
    }
}
