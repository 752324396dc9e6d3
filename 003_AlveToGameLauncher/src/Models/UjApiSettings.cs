namespace AlveTo.GameLauncher.Models
{
    /// <summary>
    /// Extends the base game settings, so anything that accepts WarcraftSettings also accepts these
    /// extension options.
    /// </summary>
    public class UjApiSettings : WarcraftSettings
    {
        /// <summary>
        /// Path to UjAPILauncher.exe, which loads uj_api.dll into the game
        /// </summary>
        public string UjApiPath { get; set; }

        /// <summary>
        /// Enables uj_api dev mode
        /// </summary>
        public bool UjApiDevMode { get; set; }

        /// <summary>
        /// Enables debugger mode
        /// </summary>
        public bool LuaDevMode { get; set; }
    }
}
