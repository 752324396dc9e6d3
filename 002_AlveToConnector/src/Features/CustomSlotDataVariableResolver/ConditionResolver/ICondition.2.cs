using System;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// A condition that yields a string per player and can be stored in binary form.
    /// </summary>
    public interface ICondition : IBinaryStructure
    {
        public ConditionType Type { get; }
        
        public string Evaluate(byte playerId, ISlotVariablesResolver resolver);
    }
}
