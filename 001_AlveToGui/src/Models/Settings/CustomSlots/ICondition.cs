/*
 * Settings contract for a condition that can validate itself and reports which ConditionResolver
 * condition type it is.
 */
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;

namespace AlveTo.Gui.Models.Settings.CustomSlots;

public interface ICondition : IValidableSettings
{
    ConditionResolver.ConditionType Type { get; }
}
