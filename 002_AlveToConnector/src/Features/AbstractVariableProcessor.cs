/*
 * Expands "${name}" placeholders in a template string for one player, while each subclass supplies
 * how a single name resolves to a value and which variables a player has. ReplaceVariables finds
 * each placeholder, asks ResolveVariable for its value and puts DefaultValue in its place when
 * that returns null.
 */
using AlveTo.Connector.Services.Interfaces;
using System;
using System.Collections.Generic;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;

namespace AlveTo.Connector.Features
{
    public abstract class AbstractVariableProcessor : ISlotVariablesResolver
    {
        public abstract event VariablesUpdatedDelegate Updated;

        public abstract event PlayerStateChange PlayerStateChanged;

        public abstract string Prefix { get; }

        public abstract string DefaultValue { get; set; }

        public abstract VariableResolversEnum Type { get; }

        /// <summary>
        /// Example: "${A} vs ${A}" with A resolving to "x" becomes "x vs x" in one pass, because a
        /// single Replace covers both copies. A null template returns DefaultValue, not an empty
        /// string.
        /// </summary>
        public string ReplaceVariables(byte playerId, string template)
        {
            if (template == null)
            {
                return this.DefaultValue;
            }
            // Each pass searches again from the start, or from after the last empty "${}", because
            // Replace changes every copy of the placeholder at once.
            int from = 0;
            for (int pos = template.IndexOf("${", from, StringComparison.Ordinal); pos != -1; pos = template.IndexOf("${", from, StringComparison.Ordinal))
            {
                int end = template.IndexOf('}', pos);
                // A "${" with no closing brace after it ends the scan, so it and everything after
                // it stay as written.
                if (end == -1)
                {
                    break;
                }
                string varName = template.Substring(pos + 2, end - pos - 2);
                // An empty "${}" is never replaced; the next pass searches after it.
                if (varName.Length > 0)
                {
                    string value = this.ResolveVariable(playerId, varName);
                    template = template.Replace("${" + varName +"}", value == null ? this.DefaultValue : value);
                }
                else
                {
                    from = end;
                }
            }
            return template;
        }

        public abstract string ResolveVariable(byte playerId, string variableName);

        public abstract IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId);
    }
}
