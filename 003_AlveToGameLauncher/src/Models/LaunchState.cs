namespace AlveTo.GameLauncher.Models
{
    /// <summary>
    /// Version state breakdown
    /// </summary>
    public enum LaunchState
    {
        /// <summary>
        /// Only two states exist, start and stop, with no intermediate or failure state.
        /// </summary>
        Launch,
        Shutdown
    }
}
