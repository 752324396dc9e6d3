using System;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using System.Collections.Generic;

namespace AlveTo.Connector.Services.Interfaces
{
    /// <summary>
    /// Maps per-player variable names to string values under a name prefix.
    /// </summary>
    public interface ISlotVariablesResolver
    {
        public event VariablesUpdatedDelegate? Updated;
        
        // source, playerId
        public string Prefix { get; }

        public VariableResolversEnum Type { get; }

        // null if cannot be resolved
        public string? ResolveVariable(byte playerId, string variableName);

        public IReadOnlyDictionary<string,string> GetPlayerVariables(byte playerId);
    }
}
