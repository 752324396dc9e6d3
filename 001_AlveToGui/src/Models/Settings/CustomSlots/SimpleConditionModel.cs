/*
 * One condition: a variable name compared with a value by one of ConditionResolver's operations.
 */
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;

namespace AlveTo.Gui.Models.Settings.CustomSlots
{
    public class SimpleConditionModel
    {
        public string VariableName { get; set; }
        public string Value { get; set; }
        public ConditionResolver.Operations Operation { get; set; }
    }
}
