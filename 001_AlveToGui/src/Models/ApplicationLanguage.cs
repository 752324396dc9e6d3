/*
 * Two application language choices; Russian, being 0, is the default value.
 */
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.Models
{
    public enum ApplicationLanguage
    {
        Russian,
        English
    }
}
