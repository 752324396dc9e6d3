/*
 * A serializable condition that turns a player, through a variable resolver, into a string result.
 */
using AlveTo.Connector.Services.Interfaces;
using System;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    public interface ICondition : IBinaryStructure
    {
        ConditionType Type { get; }

        string Evaluate(byte playerId, ISlotVariablesResolver resolver);
    }
}
