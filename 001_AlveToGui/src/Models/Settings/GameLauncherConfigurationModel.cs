using System.Collections.Generic;

namespace AlveTo.Gui.Models.Settings
{
    public class GameLauncherConfigurationModel : IValidableSettings
    {
        public string DefaultVersion { get; set; } = "";
        public bool WindowMode { get; set; }
        public bool OpenGlMode { get; set; }
        public bool DevMode { get; set; }
        public bool MapLimitBypass { get; set; }
        public bool FastMenu { get; set; }
        public Dictionary<string, GameVersionConfigurationModel> VersionsConfig { get; set; } = new Dictionary<string, GameVersionConfigurationModel>();

        /// <summary>
        /// Readers index and enumerate these without null checks, so a file that left them out
        /// gets the defaults back.
        /// </summary>
        public bool Validate()
        {
            DefaultVersion ??= "";
            VersionsConfig ??= new Dictionary<string, GameVersionConfigurationModel>();
            return true;
        }
    }

    public class GameVersionConfigurationModel
    {
        public bool IsEnabled { get; set; }
        public string Path { get; set; }
    }
}
