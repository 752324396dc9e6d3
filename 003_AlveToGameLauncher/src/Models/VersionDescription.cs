namespace AlveTo.GameLauncher.Models
{
    /// <summary>
    /// One supported game port; several boolean switches combine to choose checks, files written
    /// and how the game starts.
    /// </summary>
    internal class VersionDescription : IVersion
    {
        /// <summary>
        /// Human friendly name for version
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Executable file name (relative to game folder)
        /// </summary>
        public string ExecutableFile { get; set; }
        
        /// <summary>
        /// If game is modern but version is old one (1.21)
        /// Create *.ini files
        /// </summary>
        public bool ForcePlatformPlugin { get; set; }
        
        /// <summary>
        /// Versions which are acceptable for this port
        /// For example 1.24e needs 6060 or 6072
        /// </summary>
        public int[] RequiredVersionBuild { get; set; }

        /// <summary>
        /// Enables checks of game.dll version
        /// </summary>
        public bool CheckGameDll { get; set; }

        /// <summary>
        /// Enables checks of exe version
        /// </summary>
        public bool CheckExecutable { get; set; }

        /// <summary>
        /// Skips generation of ini files and versionmodloader.ini and always waits until user presses launch
        /// </summary>
        public bool ManualRun { get; set; }

        /// <summary>
        /// Checks whether game event exists
        /// </summary>
        public bool RunEventCheck { get; set; }

        /// <summary>
        /// Marks port as custom and do not allows to handle by typical means
        /// </summary>
        public bool Custom { get; set; }

        /// <summary>
        /// Enables uj_api.dll
        /// </summary>
        public bool ForcedUj { get; set; }

        /// <summary>
        /// Enables warcraft.dll
        /// </summary>
        public bool ForcedJs { get; set; }

        /// <summary>
        /// Starts launcher as Administrator
        /// </summary>
        public bool Elevation { get; set; }
    }
}
