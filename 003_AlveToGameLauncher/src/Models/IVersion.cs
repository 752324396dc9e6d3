namespace AlveTo.GameLauncher.Models
{
    /// <summary>
    /// A supported game port as the launcher's callers see it (see VersionDescription)
    /// </summary>
    public interface IVersion
    {
        string Name { get; }
        string ExecutableFile { get; }
        bool ForcePlatformPlugin { get; }
        int[] RequiredVersionBuild { get; }
        bool CheckGameDll { get; }
        bool CheckExecutable { get; }
        bool ManualRun { get; }
        bool RunEventCheck { get; }
        bool Custom { get; }
        bool ForcedUj { get; }
        bool ForcedJs { get; }
        bool Elevation { get; }
    }
}
