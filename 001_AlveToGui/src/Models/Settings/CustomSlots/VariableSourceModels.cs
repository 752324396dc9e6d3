/*
 * Settings models for the custom-slot variable resolvers: a web source with a prefix and URL, a
 * condition source holding named conditions, and an enum condition that pairs conditions with
 * result strings and keeps a default value. Each reports its kind through a read-only Type, and
 * each Validate always returns true.
 */
using System;
using System.Collections.Generic;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;

namespace AlveTo.Gui.Models.Settings.CustomSlots
{
    public class WebVariableSourceModel : IVariableSource
    {
        public VariableResolversEnum Type => VariableResolversEnum.Web;
        public string Prefix { get; set; }
        public string Url { get; set; }

        public bool Validate()
        {
            return true;
        }
    }

    public class ConditionVariableSourceModel : IVariableSource
    {
        public VariableResolversEnum Type => VariableResolversEnum.Condition;
        public string Prefix { get; set; }
        /// <summary>
        /// Starts empty, not null, so entries can be added at once.
        /// </summary>
        public Dictionary<string, ICondition> Variables { get; set; } = new Dictionary<string, ICondition>();

        public bool Validate()
        {
            return true;
        }
    }

    public class EnumConditionModel : ICondition
    {
        public ConditionResolver.ConditionType Type => ConditionResolver.ConditionType.Enum;
        public string DefaultValue { get; set; }
        /// <summary>
        /// Each tuple pairs a condition with a string value; the list starts empty.
        /// </summary>
        public List<Tuple<SimpleConditionModel, string>> Values { get; set; } = new List<Tuple<SimpleConditionModel, string>>();

        public bool Validate()
        {
            return true;
        }
    }
}
