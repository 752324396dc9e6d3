/*
 * Contract whose BuildConfiguration returns the built configuration as an untyped object.
 */
namespace AlveTo.Gui.Services.Interfaces
{
    public interface IConfigurationHolder
    {
        object BuildConfiguration();
    }
}
