/*
 * Holds one custom-slots preset: its two switches, a name and default value, a template of five
 * slot strings, the conditions and the variable sources it draws on.
 */
using System.Collections.Generic;

namespace AlveTo.Gui.Models.Settings.CustomSlots
{
    public class PresetModel
    {
        public bool IsEnabled { get; set; }
        public bool IsServerPriority { get; set; }
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// The template and both lists start non-null, so a preset built in code can be filled
        /// without null checks.
        /// </summary>
        public SlotsTemplateModel SlotsTemplate { get; set; } = new SlotsTemplateModel();
        public List<SimpleConditionModel> Conditions { get; set; } = new List<SimpleConditionModel>();
        public List<IVariableSource> VariableSources { get; set; } = new List<IVariableSource>();
    }

    public class SlotsTemplateModel
    {
        public string DownloadCounter { get; set; }
        public string Nickname { get; set; }
        public string Race { get; set; }
        public string Team { get; set; }
        public string Handicap { get; set; }
    }
}
