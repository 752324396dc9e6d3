using AlveTo.Connector.Services.Interfaces;
using System;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// Stored as a byte. Enum is 1, and zero is left unassigned.
    /// </summary>
    public enum ConditionType : byte
    {
        Enum = 1
    }

    public interface ICondition : IBinaryStructure
    {
        ConditionType Type { get; }

        /// <summary>
        /// Returns the string chosen for the player, or the condition's default.
        /// </summary>
        string Evaluate(byte playerId, ISlotVariablesResolver resolver);
    }
}
