using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using System.Collections.Generic;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Maps per-player variable names to string values under a name prefix.
    /// </summary>
    public interface ISlotVariablesResolver
    {
        /// <summary>
        /// Raised per player. WebVariableResolver raises it after each successful fetch for that
        /// player.
        /// </summary>
        event VariablesUpdatedDelegate Updated;

        // source, playerId
        string Prefix { get; }

        VariableResolversEnum Type { get; }

        // null if cannot be resolved
        /// <summary>
        /// WebVariableResolver returns null when the name lacks its prefix or is not cached.
        /// </summary>
        string ResolveVariable(byte playerId, string variableName);

        IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId);
    }
}
