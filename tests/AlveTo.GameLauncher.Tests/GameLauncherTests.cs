/*
 * Runs GameLauncher against copies of the Game.exe shipped with the tests, patched to a chosen
 * build, and checks what the launched program logs and what the launcher reports. Each test works
 * in its own temporary folder, and launches go through Launch, which starts the unstarted task
 * that LaunchGame returns. The copied game writes its start line to game.log and keeps running
 * until a stop file appears in its folder. The LaunchedGameStateChanged handler records every
 * event and completes _shutdown on Shutdown, which the tests await before checking that
 * LaunchedVersion is cleared. Dispose writes stop files so that copies still running end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using System.Text;
using System.Threading.Tasks;
using AlveTo.GameLauncher.Exceptions;
using AlveTo.GameLauncher.Models;
using Xunit;

namespace AlveTo.GameLauncher.Tests
{
    /// <summary>
    /// Runs the real GameLauncher against the stand-in game (stubs/Game, file version 1.26.0.6401)
    /// </summary>
    public class GameLauncherTests : IDisposable
    {
        /// <summary>
        /// Bounds every wait in these tests: the start line appearing, the launch task and the
        /// shutdown event.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gamelauncher-" + Guid.NewGuid().ToString("N"));
        private readonly GameLauncher _launcher = new GameLauncher();
        private readonly List<(IVersion, LaunchState)> _events = new List<(IVersion, LaunchState)>();
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting test from resuming inside the event
        /// handler.
        /// </summary>
        private readonly TaskCompletionSource _shutdown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        public GameLauncherTests()
        {
            _launcher.LaunchedGameStateChanged += (version, state) =>
            {
                lock (_events)
                    _events.Add((version, state));
                // Only Shutdown completes _shutdown, and TrySetResult ignores a second Shutdown
                // instead of throwing.
                if (state == LaunchState.Shutdown)
                    _shutdown.TrySetResult();
            };
        }

        /// <summary>
        /// Copies the stand-in game to folder/name with its build (the last part of its file version) set to build
        /// </summary>
        private string CopyGame(string folder, string name, int build)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Game.exe"), path);
            // Latin-1 maps every byte to one char and back unchanged, so the binary survives the
            // round trip through a string.
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            // The version text is patched in both its UTF-8 and UTF-16 forms. The builds used here
            // have four digits like 6401, so lengths and offsets in the file stay the same.
            foreach (var encoding in new Encoding[] { Encoding.UTF8, Encoding.Unicode })
                text = text.Replace(Encoding.Latin1.GetString(encoding.GetBytes("1.26.0.6401")), Encoding.Latin1.GetString(encoding.GetBytes("1.26.0." + build)));
            File.WriteAllBytes(path, Encoding.Latin1.GetBytes(text));
            return path;
        }

        private static async Task<string[]> ReadStartLine(string folder)
        {
            var log = Path.Combine(folder, "game.log");
            var until = DateTime.UtcNow + Timeout;
            // Waits for a trailing newline so a line still being written is not read. After the
            // timeout the read below runs anyway and throws if no log exists.
            while (!(File.Exists(log) && File.ReadAllText(log).EndsWith('\n')) && DateTime.UtcNow < until)
                await Task.Delay(100);
            // Only the first line counts; its tab-separated fields are the program name, its
            // folder and its arguments.
            return File.ReadAllLines(log)[0].Split('\t');
        }

        private async Task Launch(IVersion version, WarcraftSettings settings)
        {
            var task = _launcher.LaunchGame(version, settings);
            // LaunchGame returns an unstarted task, so nothing runs until Start. WaitAsync throws
            // TimeoutException if the task takes longer than Timeout.
            Assert.Equal(TaskStatus.Created, task.Status);
            task.Start();
            await task.WaitAsync(Timeout);
        }

        [Fact]
        public async Task LaunchStartsGameAndReportsLaunchAndShutdown()
        {
            var version = GameLauncher.AvailableVersions["1.24e"];
            // The space in the folder name checks that a path with spaces reaches the game as one
            // field.
            var folder = Path.Combine(_root, "game dir");
            var exe = CopyGame(folder, "Warcraft III.exe", 6072);
            // 1.24e needs build 6060, which the mismatch test shows is read from Game.dll, so the
            // exe's 6072 does not block the launch.
            CopyGame(folder, "Game.dll", 6060);
            var settings = new WarcraftSettings { WarcraftPath = exe, WindowMode = true, OpenGlMode = true, MapLimitBypass = true, FastMenu = true };

            await Launch(version, settings);

            Assert.Same(version, _launcher.LaunchedVersion);
            Assert.Equal(new[] { "Warcraft III.exe", folder, "-window", "-opengl" }, await ReadStartLine(folder));
            var ini = File.ReadAllLines(Path.Combine(folder, "versionmodloader.ini"));
            Assert.Contains("MapLimitBypass=1", ini);
            Assert.Contains("FastMenu=1", ini);
            Assert.False(File.Exists(Path.Combine(folder, "platformplugin.ini")));

            // A second launch while the first game runs is refused and raises no event, as the
            // event list checked below shows.
            await Assert.ThrowsAsync<GameAlreadyStartedException>(() => Launch(GameLauncher.AvailableVersions["1.26 a"], settings));

            // The stop file ends the game copy, and the launcher then reports Shutdown and clears
            // LaunchedVersion.
            File.WriteAllText(Path.Combine(folder, "stop"), "");
            await _shutdown.Task.WaitAsync(Timeout);
            Assert.Null(_launcher.LaunchedVersion);
            Assert.Equal(new[] { (version, LaunchState.Launch), (version, LaunchState.Shutdown) }, _events);
        }

        [Fact]
        public async Task FailingChecksGiveTheirExceptions()
        {
            var folder = Path.Combine(_root, "game");
            // Both files carry build 6401, so the check for 1.24e, which needs 6060, fails with
            // both numbers in its message.
            var settings = new WarcraftSettings { WarcraftPath = CopyGame(folder, "Warcraft III.exe", 6401) };
            CopyGame(folder, "Game.dll", 6401);

            await Assert.ThrowsAsync<CustomVersionStartException>(() => Launch(GameLauncher.AvailableVersions["Custom"], settings));
            var mismatch = await Assert.ThrowsAsync<GameVersionMismatchException>(() => Launch(GameLauncher.AvailableVersions["1.24e"], settings));
            Assert.Equal("Illegal game version. Required 6060 got 6401", mismatch.Message);

            // Elevation: only a process without administrator (root) rights is refused; one with them gets past the check
            var elevated = new WarcraftSettings { WarcraftPath = Path.Combine(_root, "missing", "Warcraft III.exe") };
            // Record.ExceptionAsync gives null when nothing is thrown, and that also counts as not
            // ElevationRequiredException.
            var ex = await Record.ExceptionAsync(() => Launch(GameLauncher.AvailableVersions["1.21"], elevated));
            Assert.Equal(!Environment.IsPrivilegedProcess, ex is ElevationRequiredException);

            Assert.Null(_launcher.LaunchedVersion);
            // None of these launches got far enough to raise an event.
            Assert.Empty(_events);
        }

        /// <summary>
        /// Pid and arguments of the running program file exe, read from /proc (it runs under Mono through binfmt)
        /// </summary>
        private static (int Pid, string[] Args) FindProcess(string exe)
        {
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                string[] cmdline;
                try
                {
                    // cmdline holds the arguments NUL-separated with a trailing NUL, so the last
                    // split entry is empty and ..^1 drops it. The IOException catch passes over
                    // entries whose cmdline cannot be read.
                    cmdline = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0');
                }
                catch (IOException)
                {
                    continue;
                }
                var i = Array.IndexOf(cmdline, exe);
                // Entries whose name is not a number are passed over. The arguments returned are
                // those after the exe path, since entries such as the runner come before it.
                if (i >= 0 && int.TryParse(Path.GetFileName(dir), out var pid))
                    return (pid, cmdline[(i + 1)..^1]);
            }
            // (0, null) means no running program has exe in its arguments.
            return (0, null);
        }

        [Fact]
        [SupportedOSPlatform("linux")]
        public async Task ForcedUjVersionStartsTheGameThroughUjApiLauncher()
        {
            var version = GameLauncher.AvailableVersions["1.26 a"];
            var gameFolder = Path.Combine(_root, "game");
            var ujApiFolder = Path.Combine(_root, "UjApi");
            Directory.CreateDirectory(ujApiFolder);
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "UjApi")))
                File.Copy(file, Path.Combine(ujApiFolder, Path.GetFileName(file)));
            var ujApiLauncher = Path.Combine(ujApiFolder, "UjAPILauncher.exe");
            // Sets the owner's execute bit on the copied launcher so it can be started as a
            // program.
            File.SetUnixFileMode(ujApiLauncher, File.GetUnixFileMode(ujApiLauncher) | UnixFileMode.UserExecute);
            var settings = new UjApiSettings
            {
                WarcraftPath = CopyGame(gameFolder, "Warcraft III.exe", 6401),
                WindowMode = true,
                UjApiDevMode = true,
                LuaDevMode = true,
                UjApiPath = ujApiLauncher,
            };
            CopyGame(gameFolder, "Game.dll", 6401);
            // The UjAPI Launcher's pipe lives in the temp folder: the copy started here gets its own
            var temp = Environment.GetEnvironmentVariable("TMPDIR");
            // TMPDIR is changed only around the launch and put back in finally, even when the
            // launch throws.
            Environment.SetEnvironmentVariable("TMPDIR", _root);
            try
            {
                await Launch(version, settings);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", temp);
            }

            // the real UjAPILauncher.exe (under Xvfb) read -gamepath, -window and -launch and started the game
            Assert.Equal(new[] { "Warcraft III.exe", gameFolder, "-window" }, await ReadStartLine(gameFolder));
            // The UjAPI launcher is found by its path in /proc, and its arguments show what
            // GameLauncher passed, with -launch last.
            var (pid, args) = FindProcess(ujApiLauncher);
            Assert.Equal(new[] { "-gamepath", gameFolder, "-window", "-ujapi", "dev", "-lua", "dev", "-launch" }, args);
            Assert.Same(version, _launcher.LaunchedVersion);
            // Killing the UjAPI launcher process ends this launch: GameLauncher then reports
            // Shutdown and clears LaunchedVersion.
            Process.GetProcessById(pid).Kill();
            await _shutdown.Task.WaitAsync(Timeout);
            Assert.Null(_launcher.LaunchedVersion);
        }

        public void Dispose()
        {
            _launcher.Dispose();
            // Every folder directly under _root gets a stop file, which ends any game copy that a
            // failed test left running.
            foreach (var folder in Directory.Exists(_root) ? Directory.GetDirectories(_root) : Array.Empty<string>())
                File.WriteAllText(Path.Combine(folder, "stop"), "");
        }
    }
}
