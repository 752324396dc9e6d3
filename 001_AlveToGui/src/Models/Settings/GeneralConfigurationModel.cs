/*
 * Flat general settings: connector port and elevation, feature switches, SOCKS proxy details and
 * where they apply, theme and language, broadcast and game-window options, and log saving;
 * Validate accepts any values.
 */
using HandyControl.Themes;

namespace AlveTo.Gui.Models.Settings
{
    public class GeneralConfigurationModel : IValidableSettings
    {
        public ushort ConnectorPort { get; set; }
        public bool ElevationRun { get; set; }
        public bool AllowHttpMapDownloaderFeature { get; set; }
        public bool AllowGProxyFeature { get; set; }
        /// <summary>
        /// SocksHost, SocksPort and the optional username and password describe one proxy;
        /// HttpViaSocks and BotConnectViaSocks pick which traffic goes through it.
        /// </summary>
        public bool SocksEnabled { get; set; }
        public string SocksHost { get; set; }
        public ushort SocksPort { get; set; }
        public string SocksUsername { get; set; }
        public string SocksPassword { get; set; }
        public bool HttpViaSocks { get; set; }
        public bool BotConnectViaSocks { get; set; }
        public ApplicationTheme ApplicationTheme { get; set; }
        public ApplicationLanguage ApplicationLanguage { get; set; }
        public bool AlwaysBroadcastAllGames { get; set; }
        public bool MaximizeGameWindowAfterStart { get; set; }
        public bool EnableSaveLogs { get; set; }
        /// <summary>
        /// Null means the logger's default folder.
        /// </summary>
        public string LogPath { get; set; }
        public uint LogMaxDays { get; set; }

        public bool Validate()
        {
            return true;
        }
    }
}
