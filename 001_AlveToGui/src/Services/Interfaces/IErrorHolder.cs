/*
 * Exposes a read-only ErrorString, which may be null, for objects that can report an error.
 */
namespace AlveTo.Gui.Services.Interfaces
{
    public interface IErrorHolder
    {
        string? ErrorString { get; }
    }
}
