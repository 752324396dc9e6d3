using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AlveTo.GameLauncher.Exceptions;
using AlveTo.GameLauncher.Models;
using NLog;

namespace AlveTo.GameLauncher
{
    /// <summary>
    /// Checks and starts one of the supported game versions and reports when it starts and exits
    /// </summary>
    public class GameLauncher : IDisposable
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Named event the running game holds; RunEventCheck refuses a launch while it exists (Windows only)
        /// </summary>
        public const string GameEventName = "Warcraft III Game Application";

        /// <summary>
        /// Supported versions, keyed by Name
        /// </summary>
        public static IReadOnlyDictionary<string, IVersion> AvailableVersions { get; } = new IVersion[]
        {
            new VersionDescription { Name = "1.24e", ExecutableFile = "Warcraft III.exe", RequiredVersionBuild = new[] { 6060, 6072 }, CheckGameDll = true, RunEventCheck = true },
            new VersionDescription { Name = "1.26 a", ExecutableFile = "Warcraft III.exe", RequiredVersionBuild = new[] { 6401 }, CheckGameDll = true, RunEventCheck = true, ForcedUj = true },
            new VersionDescription { Name = "1.21", ExecutableFile = "Warcraft III.exe", ForcePlatformPlugin = true, Elevation = true },
            new VersionDescription { Name = "Custom", ExecutableFile = "Warcraft III.exe", Custom = true, ManualRun = true },
        }.ToDictionary(v => v.Name);

        public static Assembly GetAssembly() => typeof(GameLauncher).Assembly;

        /// <summary>
        /// Version of the running game, null when none runs
        /// </summary>
        public IVersion LaunchedVersion { get; private set; }

        public event LaunchStateChange LaunchedGameStateChanged;

        private readonly object _sync = new object();
        private Process _process;

        /// <summary>
        /// Returns a task not yet started; it fails with the project's exceptions when a check refuses the launch
        /// and ends once the game (or UjAPILauncher.exe for ForcedUj) is started
        /// </summary>
        public Task LaunchGame(IVersion version, WarcraftSettings settings) => new Task(() => Launch(version, settings));

        private void Launch(IVersion version, WarcraftSettings settings)
        {
            if (version.Custom)
                throw new CustomVersionStartException($"Version {version.Name} is custom");
            if (version.Elevation && !Environment.IsPrivilegedProcess)
                throw new ElevationRequiredException($"Version {version.Name} must be started as Administrator");

            lock (_sync)
            {
                if (LaunchedVersion != null)
                    throw new GameAlreadyStartedException($"{LaunchedVersion.Name} is already running");
                // Named events are a Windows primitive; elsewhere .NET has none to look for
                if (version.RunEventCheck && OperatingSystem.IsWindows() && EventWaitHandle.TryOpenExisting(GameEventName, out var gameEvent))
                {
                    gameEvent.Dispose();
                    throw new GameEventExistsException($"Event {GameEventName} exists, the game is running");
                }

                var gameFolder = Path.GetDirectoryName(Path.GetFullPath(settings.WarcraftPath));
                if (version.CheckGameDll)
                    CheckBuild(version, Path.Combine(gameFolder, "Game.dll"));
                if (version.CheckExecutable)
                    CheckBuild(version, settings.WarcraftPath);

                if (!version.ManualRun)
                    WriteIniFiles(version, settings, gameFolder);

                var startInfo = version.ForcedUj ? UjApiStartInfo(version, (UjApiSettings)settings, gameFolder) : new ProcessStartInfo(settings.WarcraftPath) { WorkingDirectory = gameFolder };
                if (!version.ForcedUj)
                {
                    if (settings.WindowMode)
                        startInfo.ArgumentList.Add("-window");
                    if (settings.OpenGlMode)
                        startInfo.ArgumentList.Add("-opengl");
                }

                log.Info($"Starting {startInfo.FileName} for version {version.Name}: {string.Join(" ", startInfo.ArgumentList)}");
                var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                process.Exited += (sender, e) => OnExited(process, version);
                process.Start();
                _process = process;
                LaunchedVersion = version;
            }
            LaunchedGameStateChanged?.Invoke(version, LaunchState.Launch);
        }

        /// <summary>
        /// The build is the last part of the file version (1.26.0.6401 is build 6401)
        /// </summary>
        private static void CheckBuild(IVersion version, string file)
        {
            var build = FileVersionInfo.GetVersionInfo(file).FilePrivatePart;
            if (!version.RequiredVersionBuild.Contains(build))
                throw new GameVersionMismatchException(version.RequiredVersionBuild[0], build);
        }

        /// <summary>
        /// versionmodloader.ini carries the settings the game takes no argument for; ForcePlatformPlugin adds platformplugin.ini
        /// </summary>
        private static void WriteIniFiles(IVersion version, WarcraftSettings settings, string gameFolder)
        {
            File.WriteAllLines(Path.Combine(gameFolder, "versionmodloader.ini"), new[]
            {
                "[VersionModLoader]",
                "Version=" + version.Name,
                "WindowMode=" + (settings.WindowMode ? 1 : 0),
                "OpenGlMode=" + (settings.OpenGlMode ? 1 : 0),
                "MapLimitBypass=" + (settings.MapLimitBypass ? 1 : 0),
                "FastMenu=" + (settings.FastMenu ? 1 : 0),
            });
            if (version.ForcePlatformPlugin)
                File.WriteAllLines(Path.Combine(gameFolder, "platformplugin.ini"), new[] { "[PlatformPlugin]", "Force=1", "Version=" + version.Name });
        }

        /// <summary>
        /// Arguments in the grammar UjAPILauncher.exe reads: -gamepath first (a -launch before it would swallow it),
        /// -launch last and only when the user need not press launch himself
        /// </summary>
        private static ProcessStartInfo UjApiStartInfo(IVersion version, UjApiSettings settings, string gameFolder)
        {
            var startInfo = new ProcessStartInfo(settings.UjApiPath) { WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(settings.UjApiPath)) };
            startInfo.ArgumentList.Add("-gamepath");
            startInfo.ArgumentList.Add(gameFolder);
            if (settings.WindowMode)
                startInfo.ArgumentList.Add("-window");
            if (settings.UjApiDevMode)
            {
                startInfo.ArgumentList.Add("-ujapi");
                startInfo.ArgumentList.Add("dev");
            }
            if (settings.LuaDevMode)
            {
                startInfo.ArgumentList.Add("-lua");
                startInfo.ArgumentList.Add("dev");
            }
            if (!version.ManualRun)
                startInfo.ArgumentList.Add("-launch");
            return startInfo;
        }

        private void OnExited(Process process, IVersion version)
        {
            lock (_sync)
            {
                if (_process != process)
                    return;
                _process = null;
                LaunchedVersion = null;
            }
            process.Dispose();
            log.Info($"Version {version.Name} exited");
            LaunchedGameStateChanged?.Invoke(version, LaunchState.Shutdown);
        }

        /// <summary>
        /// Stops watching the game; the game itself keeps running
        /// </summary>
        public void Dispose()
        {
            lock (_sync)
            {
                _process?.Dispose();
                _process = null;
            }
        }
    }
}
