namespace AlveTo.GameLauncher.Models
{
    /// <summary>
    /// Options shared by every launch, read before the game process is started.
    /// </summary>
    public class WarcraftSettings
    {
        /// <summary>
        /// Path to game executable file (e.x. c:\Program Files (x86)\Warcraft III\Warcraft III.exe)
        /// </summary>
        public string WarcraftPath { get; set; }

        /// <summary>
        /// Starts game in window mode
        /// </summary>
        public bool WindowMode { get; set; }

        /// <summary>
        /// Enables OpenGL mode
        /// </summary>
        public bool OpenGlMode { get; set; }

        /// <summary>
        /// Removes map single file size limit
        /// </summary>
        public bool MapLimitBypass { get; set; }

        /// <summary>
        /// Enables fast game menu
        /// </summary>
        public bool FastMenu { get; set; }
    }
}
