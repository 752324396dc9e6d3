using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using System.Collections.Generic;

namespace AlveTo.Connector.Services.Interfaces
{
    public interface ISlotVariablesResolver
    {
        /// <summary>
        /// Raised per player. WebVariableResolver raises it after each successful fetch for that
        /// player.
        /// </summary>
        event VariablesUpdatedDelegate Updated;

        string Prefix { get; }

        VariableResolversEnum Type { get; }

        /// <summary>
        /// WebVariableResolver returns null when the name lacks its prefix or is not cached.
        /// </summary>
        string ResolveVariable(byte playerId, string variableName);

        IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId);
    }
}
