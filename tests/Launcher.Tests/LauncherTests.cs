/*
 * Runs the UjAPI launcher under mono as separate processes in a temporary folder for each test. It
 * checks the launcher's single-copy forwarding, its start hidden to tray, its settings file, its
 * release check against a local server and its self-update. Folder and App lay out copies from the
 * test binaries. Mono starts a copy with TMPDIR pointed at the test folder so its pipe is private
 * to the test, and GameLog reads the first line that a copied game writes. Dispose drops a stop
 * file next to every game.log so those copies end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Launcher;
using Xunit;

// The tests read the console: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// The folder that the test binaries, Game.exe, the launcher and its dlls are copied from.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly string m_Temp = Path.Combine(Path.GetTempPath(), "ujapi-tests-" + Guid.NewGuid().ToString("N"));

        public LauncherTests() => Directory.CreateDirectory(m_Temp);

        public void Dispose()
        {
            // The stand-in games stop on a "stop" file in their folder
            foreach (string log in Directory.GetFiles(m_Temp, "game.log", SearchOption.AllDirectories))
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(log), "stop"), "");
        }

        /// <summary>
        /// Polls every 100 ms up to 300 times, about 30 seconds, then checks done once more so a
        /// state reached during the last sleep still passes.
        /// </summary>
        static void WaitFor(Func<bool> done, string what)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done(), "timed out waiting for " + what);
        }

        /// <summary>
        /// Each entry is a file name in Bin, optionally followed by &gt; and the name to copy it
        /// to, as in Game.exe&gt;war3.exe; without &gt;, the name is kept.
        /// </summary>
        string Folder(string name, params string[] files)
        {
            string dir = Directory.CreateDirectory(Path.Combine(m_Temp, name)).FullName;
            foreach (string file in files)
                File.Copy(Path.Combine(Bin, file.Split('>')[0]), Path.Combine(dir, file.Split('>').Last()));
            return dir;
        }

        /// <summary>
        /// Copies every dll beside the launcher under exeName, with its config renamed to match,
        /// since the runtime looks for the config under the exe's own name.
        /// </summary>
        string App(string exeName = "UjAPILauncher.exe")
        {
            string app = Folder("app", Directory.GetFiles(Bin, "*.dll").Select(Path.GetFileName).ToArray());
            File.Copy(Path.Combine(Bin, "UjAPILauncher.exe"), Path.Combine(app, exeName));
            File.Copy(Path.Combine(Bin, "UjAPILauncher.exe.config"), Path.Combine(app, exeName + ".config"));
            return app;
        }

        static string[] GameLog(string dir)
        {
            string log = Path.Combine(dir, "game.log");
            WaitFor(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"), "the stand-in game in " + dir);
            // Empty tab-separated fields are dropped, so the result holds only the program name,
            // its folder and its arguments.
            return File.ReadAllLines(log)[0].Split('\t').Where(part => part.Length != 0).ToArray();
        }

        Process Mono(string exe, string args, StringBuilder output = null)
        {
            // The exe path is quoted so that folders with spaces stay one argument; args are
            // passed on exactly as given.
            var info = new ProcessStartInfo("mono", $"\"{exe}\" {args}") { WorkingDirectory = m_Temp, UseShellExecute = false, RedirectStandardOutput = true };
            // The pipe lives in the temp folder: each test's copies get their own
            info.EnvironmentVariables["TMPDIR"] = m_Temp;
            Process process = Process.Start(info);
            // Appends each output line to output under its lock when a builder is given; with
            // none, it locks a throwaway builder and appends nothing. Readers lock the same
            // builder because lines keep arriving.
            process.OutputDataReceived += (sender, e) => { lock (output ?? new StringBuilder()) output?.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        [Fact]
        public void SecondCopyForwardsItsArgumentsToTheFirst()
        {
            string app = App(), game = Folder("game", "Game.exe>war3.exe"), editor = Folder("editor", "Game.exe>worldedit.exe");
            // The file the first copy's pipe creates in the test folder; the tests wait for it
            // before starting later copies.
            string socket = Path.Combine(m_Temp, "CoreFxPipe_UjAPI_App");
            var output = new StringBuilder();
            Process first = Mono(Path.Combine(app, "UjAPILauncher.exe"), "", output);
            try
            {
                WaitFor(() => File.Exists(socket), "the first copy's pipe");
                // This copy exits with 0 once its arguments are handed on, and the game start and
                // the Lua library load then show up through the first copy.
                Process second = Mono(Path.Combine(app, "UjAPILauncher.exe"), $"-launch -gamepath \"{game}\" -window -loadfile \"Maps/My Map.w3x\" -lua dev");
                Assert.True(second.WaitForExit(30000) && second.ExitCode == 0);
                // The map path with a space arrives as one argument, and -lua dev is not passed on
                // to the game.
                Assert.Equal(new[] { "war3.exe", game, "-window", "-loadfile", "Maps/My Map.w3x" }, GameLog(game));
                // The inject line in the first copy's output shows that the Lua library was loaded
                // from the app folder.
                WaitFor(() => { lock (output) return output.ToString().Contains($"inject {Path.Combine(app, Warcraft.LuaLibrary)} into"); }, "the Lua library load");

                // The window options reach the first copy's window on its own thread: X refuses a window changed from another
                Process tray = Mono(Path.Combine(app, "UjAPILauncher.exe"), "-ujapi tray");
                Assert.True(tray.WaitForExit(30000) && tray.ExitCode == 0);

                // Starting the editor with its own path checks that it runs from the editor folder
                // and not from the game folder.
                Process third = Mono(Path.Combine(app, "UjAPILauncher.exe"), $"-editorpath \"{editor}\" -launch Editor");
                Assert.True(third.WaitForExit(30000) && third.ExitCode == 0);
                Assert.Equal(new[] { "worldedit.exe", editor }, GameLog(editor));
                Assert.False(File.Exists(Path.Combine(game, "worldedit.exe")));
                // No X11 error may appear in the first copy's output after the tray and editor
                // requests.
                lock (output)
                    Assert.DoesNotContain("X11 Error", output.ToString());
            }
            finally
            {
                first.Kill();
            }
        }

        [Fact]
        public void StartupArgumentsLaunchTheGameOnceWhenHiddenToTray()
        {
            string app = App(), game = Folder("game", "Game.exe>war3.exe");
            string socket = Path.Combine(m_Temp, "CoreFxPipe_UjAPI_App");
            var output = new StringBuilder();
            // Startup arguments alone, with the window hidden to tray, ask for one game launch.
            Process first = Mono(Path.Combine(app, "UjAPILauncher.exe"), $"-ujapi tray -launch -gamepath \"{game}\"", output);
            // The pipe starts after the start's arguments are done
            WaitFor(() => File.Exists(socket), "the first copy's pipe");
            // The launcher is killed once its pipe exists, which is after its startup launch is
            // done.
            first.Kill();
            // The game holds the launcher's output open until it stops
            File.WriteAllText(Path.Combine(game, "stop"), "");
            Assert.True(first.WaitForExit(30000));
            lock (output)
                Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("inject"));
        }

        [Fact]
        public void SettingsSavedAreReadBackByANewSettings()
        {
            // ConfigPath is static, so this points every Settings in the test process at the file
            // in this test's folder.
            Settings.ConfigPath = Path.Combine(m_Temp, "launcher.ini");
            Settings settings = new Settings();
            // Creating a Settings writes the file when it is missing, with IsLoadLibrary on by
            // default.
            Assert.True(File.Exists(Settings.ConfigPath));
            Assert.Equal(true, settings.WC3Settings["IsLoadLibrary"]);

            // Changes go through the Config that LoadConfig returns and reach disk only with
            // SaveConfig.
            Config config = settings.LoadConfig();
            config.SetSetting(Settings.WC3Section, "InstallPath", "/games/wc3");
            config.SetSetting(Settings.LuaSection, "IsConsole", true);
            config.SetSetting(Settings.UJAPISection, "IsHideToTray", true);
            settings.SaveConfig();
            // Hide to Tray counts from the save on, without a restart
            Assert.Equal(true, settings.LauncherSettings["IsHideToTray"]);

            // A new Settings reads the saved file, so these values came back from disk.
            Settings read = new Settings();
            Assert.Equal("/games/wc3", read.WC3Settings["InstallPath"]);
            Assert.Equal(true, read.LuaSettings["IsConsole"]);
            Assert.True(read.LoadConfig().GetSetting(Settings.UJAPISection, "IsHideToTray", false));

            // A launch's copy keeps its changes to itself
            new Settings(read).WC3Settings["InstallPath"] = "/elsewhere";
            Assert.Equal("/games/wc3", read.WC3Settings["InstallPath"]);
        }

        [Fact]
        public void ReleaseDataReadsTheNewestReleaseFromTheServer()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 picks a free port, which is released again so the release server
            // can take it.
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = ReleaseServer.Server.Start(port, "1.3", "Fixes\tthe launcher", Path.Combine(Bin, "Game.exe"));
            // The launcher's release lookup goes to this address instead of the repository URL
            // given below.
            Environment.SetEnvironmentVariable("UJAPI_RELEASE_SERVER", $"http://127.0.0.1:{port}");
            try
            {
                Assert.True(GitHubAPI.CheckForInternetConnection(1000));
                var release = new GitHubAPI.ReleaseData("https://github.com", "ValvaZo", "UjAPI");
                Assert.Equal("1.3.0.0", release.FileVersion.ToString(4));
                // The tab shows that the notes come through unchanged.
                Assert.Equal("Fixes\tthe launcher", release.WhatsNew);
                Assert.Equal($"http://127.0.0.1:{port}/download/UjAPI_Update.zip", release.DownloadUrl);

                server.Stop();
                // With the server stopped the connection check fails, so the check probes the same
                // server.
                Assert.False(GitHubAPI.CheckForInternetConnection(1000));
            }
            finally
            {
                // The server is closed and the variable cleared even when an assertion fails.
                server.Close();
                Environment.SetEnvironmentVariable("UJAPI_RELEASE_SERVER", null);
            }
        }

        [Fact]
        public void JustDoUpdateReplacesAndAddsTheZipsFilesAndRestarts()
        {
            // The running copy is named UjAPILauncherOld.exe so that the update can replace
            // UjAPILauncher.exe beside it.
            string app = App("UjAPILauncherOld.exe");
            File.Copy(Path.Combine(Bin, "UjAPILauncher.exe"), Path.Combine(app, "UjAPILauncher.exe"));
            // The new "launcher" is the stand-in game, so its restart can be seen
            using (ZipArchive zip = ZipFile.Open(Path.Combine(app, "UjAPI_Update.zip"), ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Path.Combine(Bin, "Game.exe"), "UjAPILauncher.exe");
                using (var writer = new StreamWriter(zip.CreateEntry("newfile.txt").Open()))
                    writer.Write("new in this release");
                // A file in a new folder, with no entry of its own for the folder
                using (var writer = new StreamWriter(zip.CreateEntry("docs/readme.txt").Open()))
                    writer.Write("a new folder's file");
            }

            // Started with -justdoupdate, the old copy applies UjAPI_Update.zip from its own
            // folder.
            Process updater = Mono(Path.Combine(app, "UjAPILauncherOld.exe"), "-justdoupdate");
            Assert.True(updater.WaitForExit(30000));

            Assert.Equal("new in this release", File.ReadAllText(Path.Combine(app, "newfile.txt")));
            Assert.Equal("a new folder's file", File.ReadAllText(Path.Combine(app, "docs", "readme.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Bin, "Game.exe")), File.ReadAllBytes(Path.Combine(app, "UjAPILauncher.exe")));
            // The zip is deleted once it has been applied.
            Assert.False(File.Exists(Path.Combine(app, "UjAPI_Update.zip")));
            // The new UjAPILauncher.exe was started from the app folder, which is what writes this
            // log line.
            Assert.Equal(new[] { "UjAPILauncher.exe", app }, GameLog(app));
        }
    }
}
