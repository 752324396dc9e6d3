namespace AlveTo.GameLauncher
{
    /// <summary>
    /// Event base for game launcher
    /// </summary>
    public delegate void LaunchStateChange(Models.IVersion version, Models.LaunchState newState);
}
