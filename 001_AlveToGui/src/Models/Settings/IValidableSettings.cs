/*
 * One-method contract where Validate returns whether the settings object is acceptable.
 */
namespace AlveTo.Gui.Models.Settings
{
    public interface IValidableSettings
    {
        bool Validate();
    }
}
