/*
 * Holds the custom-slot presets as one settings section.
 */
using System.Collections.Generic;
using AlveTo.Gui.Models.Settings.CustomSlots;

namespace AlveTo.Gui.Models.Settings
{
    public class CustomSlotsDataConfigurationModel : IValidableSettings
    {
        public List<PresetModel> Presets { get; set; } = new List<PresetModel>();

        public bool Validate()
        {
            // A null list, such as one read from stored settings, becomes empty before the check
            // passes.
            Presets ??= new List<PresetModel>();
            return true;
        }
    }
}
