namespace Launcher
{
    // The game's settings with the Lua library's flags
    public class WarcraftSettings : LauncherSettingsTemplate
    {
        public WarcraftSettings(in Settings settings) : base(in settings)
        {
            Text = "Warcraft III Settings";
            AddSection(Settings.LuaSection);
        }
    }
}
