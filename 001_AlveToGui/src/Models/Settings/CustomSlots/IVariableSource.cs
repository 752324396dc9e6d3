/*
 * Validatable settings contract exposing its resolver type and an editable Prefix string.
 */
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;

namespace AlveTo.Gui.Models.Settings.CustomSlots
{
    public interface IVariableSource : IValidableSettings
    {
        VariableResolversEnum Type { get; }
        string Prefix { get; set; }
    }
}
