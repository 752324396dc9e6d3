/*
 * Runs a single-instance launcher window that starts the game (Warcraft) and the editor
 * (WorldEditor) with settings built from command-line options. On load it may relaunch itself
 * elevated, forwards its arguments as text lines over the "UjAPI_App" named pipe to an instance
 * already running, or parses them itself through ProcessCommands. A surviving instance then reads
 * further requests from that pipe on PipeReaderThread. An update is a downloaded zip that a copy
 * of this exe, started with "-justdoupdate", unpacks before restarting the launcher. m_Settings is
 * shared by the buttons, the tray menu and the config checkboxes, and IsStartup gates the tray
 * behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using static Launcher.ProcessAPI;

namespace Launcher
{
    public partial class MainMenu : Form
    {
        public bool IsClosing { get; private set; } = false;
        /// <summary>
        /// True until the first ProcessCommands call finishes; while true, TrayMinimise shows no
        /// balloon tip and MainMenu_Resize does not move a minimised window to the tray.
        /// </summary>
        public bool IsStartup { get { return m_IsStartup; } private set { m_IsStartup = value; } }
        /// <summary>
        /// Runs OnReadPipe; MainMenu_FormClosing aborts it.
        /// </summary>
        public Thread PipeReaderThread { get; private set; }

        /// <summary>
        /// Replaced by a new server on every pass of the OnReadPipe loop, so it always refers to
        /// the pipe being waited on or read at that moment.
        /// </summary>
        public NamedPipeServerStream Server { get; private set; }
        public NamedPipeClientStream Client { get; private set; }
        /// <summary>
        /// Set only by MainMenu_FormClosing; once OnReadPipe sees it non-null after a connection,
        /// the reader loop ends.
        /// </summary>
        public NamedPipeClientStream FakeClient { get; private set; }
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently created MainMenu.
        /// </summary>
        public static MainMenu Instance { get; private set; }
        public string SettingOption { get; private set; }
        public Process WC3 { get; private set;  }
        public Process WorldEditor { get; private set; }
        /// <summary>
        /// Cleared to null by DebugLog_FormClosed.
        /// </summary>
        public static DebugLog Logger { get; private set; }

        #region variables
        AssemblyName m_AssemblyName;
        /// <summary>
        /// Replaced on every update check that gets past the internet test; read for the version,
        /// change log and download link.
        /// </summary>
        private static GitHubAPI.ReleaseData gitReleaseData;
        private bool m_IsStartup = true;

        /// <summary>
        /// Gets or replaces the list held in m_WC3List.
        /// </summary>
        public ArrayList WC3List { 
            get { 
                return m_WC3List;
            } 
            set {
                m_WC3List = value; 
            }
        }
        public Warcraft Game { get; private set; }
        internal WorldEditor Editor { get; private set; }
        #endregion variables

        #region constants
        private string[] m_WarcraftNames = { "Warcraft III", "warcraft iii", "War3", "war3", "Frozen Throne", "frozen throne" };
        /// <summary>
        /// Shared settings edited by the settings dialogs and used by the launch buttons and tray
        /// menu; ProcessCommands reads it through a new Settings built from it rather than writing
        /// to it.
        /// </summary>
        private Settings m_Settings = new Settings();
        private ArrayList m_WC3List = new ArrayList();
        #endregion constants

        //Form functions

        public MainMenu()
        {
            //For some reason I need to hide the screen
            Hide();
            // Builds the controls and wires the Load, Resize, FormClosing, click and
            // CheckedChanged handlers before Instance is published.
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Creates the game on the calling thread and returns only when Create returns;
        /// ProcessCommands calls it on the pipe thread, or on the UI thread during startup.
        /// </summary>
        public void LaunchGame(ref Settings settings)
        {
            Game = new Warcraft();
            Game.Create(ref settings, false);
        }

        /// <summary>
        /// Editor counterpart of LaunchGame, also run on the calling thread.
        /// </summary>
        private void LaunchEditor(ref Settings settings)
        {
            Editor = new WorldEditor();
            Editor.Create(ref settings);
        }

        /// <summary>
        /// Runs each launch on a new thread so the window keeps responding; Game or Editor is
        /// overwritten by the latest launch. Any type other than "WC3" or "WE" does nothing.
        /// </summary>
        public void LaunchApp(Settings settings, string type)
        {
            switch (type)
            {
                case "WC3":
                    {
                        Thread wc3 = new Thread(() =>
                        {
                            Game = new Warcraft();
                            Game.Create(ref settings, false);
                        });
                        wc3.Start();
                        break;
                    }
                case "WE":
                    {
                        Thread we = new Thread(() =>
                        {
                            Editor = new WorldEditor();
                            Editor.Create(ref settings);
                        });
                        we.Start();
                        break;
                    }
            }
        }

        /// <summary>
        /// Drops the static Logger reference when its log window is closed.
        /// </summary>
        private void DebugLog_FormClosed(object sender, FormClosedEventArgs e)
        {
            Logger = null;
        }

        // UI functions

        private void OnButtonClick(object sender, EventArgs e)
        {
            // A null sender yields a null type and the click is ignored.
            Type sender_type = sender?.GetType();
            if (sender_type == null)
                return;

            // An exact type match, so only a plain Button reaches the Tag switch.
            if (sender_type == typeof(Button))
            {
                Button Button = (Button)sender;
                object btn_ptr_data = Button.Tag;
                // The designer sets each button's Tag; a button without a Tag, or with a Tag not
                // listed here, does nothing.
                if(btn_ptr_data != null)
                switch (btn_ptr_data.ToString())
                {
                    case "WARCRAFT":
                        {
                            // The tag is stored as Command before the dialog is shown with
                            // m_Settings; after the modal dialog closes, the WC3 and Lua sections
                            // are refreshed from it.
                            m_Settings.Command = btn_ptr_data.ToString();
                            WarcraftSettings warcraftSettings = new WarcraftSettings(in m_Settings);
                            warcraftSettings.ShowDialog();
                            m_Settings.RefreshWC3Section();
                            m_Settings.RefreshLuaSettings();
                            break;
                        }
                    case "WORLD_EDITOR":
                        {
                            m_Settings.Command = btn_ptr_data.ToString();
                            // The editor uses the generic settings dialog, and only the WE section
                            // is refreshed afterwards.
                            LauncherSettingsTemplate editorSettings = new LauncherSettingsTemplate(in m_Settings);
                            editorSettings.ShowDialog();
                            m_Settings.RefreshWESection();
                            break;
                        }
                    case "WARCRAFT_LAUNCH":
                        // Button launches pass m_Settings itself, unlike pipe requests, which pass
                        // a copy built in ProcessCommands.
                        LaunchApp(m_Settings, "WC3");
                        break;
                    case "WORLD_EDITOR_LAUNCH":
                        LaunchApp(m_Settings, "WE");
                        break;
                    case "CHECK_UPDATES":
                        CheckForUpdates(true);
                        break;
                }
            }
        }

        private void OnStartPipe()
        {
            // The window handle is stored in the settings before the reader thread starts; Load
            // calls this last, after the update check and tray setup.
            m_Settings.ExeHandle = Handle;
            PipeReaderThread = new Thread(OnReadPipe);
            PipeReaderThread.Start();
        }

        private void OnLoadEnd()
        {
        }

        /// <summary>
        /// Reads one option per line until the stream ends; the first space-separated token chooses
        /// the option, and later lines overwrite earlier ones. For example, the lines "-gamepath
        /// C:\Game" and "-launch" set the game InstallPath and IsLaunch, so LaunchGame runs with
        /// that path.
        /// </summary>
        private void ProcessCommands(StreamReader reader)
        {

            // Defaults for every request: an option that does not appear keeps these values, never
            // the previous request's, so IsLoadLibrary stays true unless "-ujapi noload" is sent.
            Dictionary<string, object> launchSettings = new Dictionary<string, object>
            {
                { "IsLaunch", false },
                { "InstallPath", "" },
                { "IsMultiWindow", false },
                { "IsLoadLibrary", true },
                { "IsDevMode", false },
                { "IsHideToTray", false },
                { "IsStartMinimised", false },
                { "WINDOWMODE", "" },
                { "LOADEDMAP", "" },
            };

            Dictionary<string, object> wesettings = new Dictionary<string, object>
            {
                { "IsLaunch", false },
                { "InstallPath", "" },
                { "IsLoadLibrary", false },
                { "IsDevMode", false },
            };

            // IsLoadLibrary turns true only when a "-lua" line appears, even one with no
            // arguments.
            Dictionary<string, object> luasettings = new Dictionary<string, object>
            {
                { "IsLoadLibrary", false },
                { "IsDevMode", false },
                { "IsConsole", false },
                { "IsNoWarnings", false },
            };

            //Start listening for client requests
            while (!reader.EndOfStream)
            {
                // For "-window", IndexOf gives -1, so the whole line is the type; a line starting
                // with a space gives 0, is also taken whole, and matches no case.
                string command = reader.ReadLine();
                int lineEnding = command.IndexOf(" ");
                string lineType = command.Substring(0, lineEnding > 0 ? lineEnding : command.Length);
                switch (lineType)
                {
                    case "-ujapi":
                        {
                            // The text after the first space is split on whitespace, and words not
                            // listed are skipped, so "-ujapi dev tray" sets IsDevMode and
                            // IsHideToTray. For a bare "-ujapi", IndexOf + 1 is 0 and the only
                            // word is "-ujapi" itself.
                            string[] args = command.Substring(command.IndexOf(" ") + 1).Split();
                            foreach (string arg in args)
                            {
                                switch (arg)
                                {
                                    case "noload":
                                        launchSettings["IsLoadLibrary"] = false;
                                        break;
                                    case "dev":
                                        launchSettings["IsDevMode"] = true;
                                        break;
                                    case "tray":
                                        launchSettings["IsHideToTray"] = true;
                                        break;
                                    case "minimised":
                                        launchSettings["IsStartMinimised"] = true;
                                        break;
                                }
                            }
                            break;
                        }
                    case "-multiwindow":
                        launchSettings["IsMultiWindow"] = true;
                        break;
                    case "-lua":
                        {
                            string[] args = command.Substring(command.IndexOf(" ") + 1).Split();
                            luasettings["IsLoadLibrary"] = true;
                            foreach (string arg in args)
                            {
                                switch (arg)
                                {
                                    case "dev":
                                        luasettings["IsDevMode"] = true;
                                        break;
                                    case "console":
                                        luasettings["IsConsole"] = true;
                                        break;
                                    case "nowarnings":
                                        luasettings["IsNoWarnings"] = true;
                                        break;
                                }
                            }
                            break;
                        }
                    case "-window":
                        // The trailing space separates this value from LOADEDMAP when both are
                        // joined into LaunchArgs.
                        launchSettings["WINDOWMODE"] = "-window ";
                        break;
                    case "-loadfile":
                        {
                            launchSettings["IsLaunch"] = true;
                            // The rest of the line is wrapped in quotes so paths with spaces stay
                            // one argument: "-loadfile Maps\My Map.w3x" becomes -loadfile "Maps\My
                            // Map.w3x" followed by a space. It also marks the game for launch.
                            launchSettings["LOADEDMAP"] = "-loadfile \"" + command.Substring(command.IndexOf(" ") + 1) + "\" ";
                            break;
                        }
                    case "-launch":
                        {
                            // "Editor" anywhere in the line selects the editor, as in "-launch
                            // Editor"; any other "-launch" line selects the game.
                            if (command.Contains("Editor"))
                            {
                                wesettings["IsLaunch"] = true;
                                break;
                            }
                            launchSettings["IsLaunch"] = true;
                            break;
                        }

                    case "-gamepath":
                        {
                            launchSettings["InstallPath"] = command.Substring(command.IndexOf(" ") + 1); //+1 to ignore the first instance of the charcode
                            break;
                        }

                    case "-editorpath":
                        {
                            // As with -gamepath, everything after the first space is the path.
                            wesettings["InstallPath"] = command.Substring(command.IndexOf(" ") + 1);
                            break;
                        }
                }
            }

            // Changes below go to this new Settings built from m_Settings, not to m_Settings
            // itself.
            Settings updSettings = new Settings(m_Settings);
            // The window is changed on its own thread (requests arrive on the pipe's)
            if(launchSettings.Get<bool>("IsStartMinimised"))
                Invoke((MethodInvoker)(() => WindowState = FormWindowState.Minimized));
            if(launchSettings.Get<bool>("IsHideToTray"))
                Invoke((MethodInvoker)TrayMinimise);
            // An empty path from the request keeps the path already in the settings.
            updSettings.WC3Settings["InstallPath"] = launchSettings.Get<string>("InstallPath").Length != 0 ? launchSettings["InstallPath"] : updSettings.WC3Settings["InstallPath"];
            // With both options set this is, for example, -window -loadfile "x.w3x" followed by a
            // space; with neither it is empty.
            updSettings.WC3Settings["LaunchArgs"] = $"{launchSettings["WINDOWMODE"]}{launchSettings["LOADEDMAP"]}";
            updSettings.WC3Settings["IsMultiWindow"] = launchSettings["IsMultiWindow"];
            updSettings.WC3Settings["IsLoadLibrary"] = launchSettings["IsLoadLibrary"];
            updSettings.WC3Settings["IsDevMode"] = launchSettings["IsDevMode"];
            updSettings.WESettings["InstallPath"] = wesettings.Get<string>("InstallPath").Length != 0 ? wesettings["InstallPath"] : updSettings.WESettings["InstallPath"];
            // The editor receives only the map argument, and its library and dev flags come from
            // the game options, so "-ujapi noload" affects both.
            updSettings.WESettings["LaunchArgs"] = launchSettings["LOADEDMAP"];
            updSettings.WESettings["IsLoadLibrary"] = launchSettings["IsLoadLibrary"];
            updSettings.WESettings["IsDevMode"] = launchSettings["IsDevMode"];
            updSettings.LuaSettings["IsLoadLibrary"] = luasettings["IsLoadLibrary"];
            updSettings.LuaSettings["IsDevMode"] = luasettings["IsDevMode"];
            updSettings.LuaSettings["IsConsole"] = luasettings["IsConsole"];
            updSettings.LuaSettings["IsNoWarnings"] = luasettings["IsNoWarnings"];
            // When both launch flags are set, the game wins and the editor is not started.
            if (launchSettings.Get<bool>("IsLaunch") || wesettings.Get<bool>("IsLaunch"))
                if (launchSettings.Get<bool>("IsLaunch"))
                    LaunchGame(ref updSettings);
                else
                    LaunchEditor(ref updSettings);

            // Cleared after the first request, whether it came from the command line or the pipe,
            // so later minimising can move the window to the tray with a balloon tip.
            IsStartup = false;
        }

        /// <summary>
        /// Each pass creates a server, blocks until a client connects, reads that client's lines
        /// until it closes, then disposes the server; the loop ends only through a break or the
        /// thread abort done in MainMenu_FormClosing.
        /// </summary>
        private void OnReadPipe()
        {
            while (Thread.CurrentThread.IsAlive)
            {
                try
                {
                    //Create our pipe info for clients to request
                    PipeSecurity pipeSecurity = null;
                    // On Windows the pipe is created with an access rule granting read/write to
                    // the current user only, and then uses message mode.
                    if (ProcessAPI.IsWindows)
                    {
                        pipeSecurity = new PipeSecurity();
                        pipeSecurity.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.ReadWrite, AccessControlType.Allow));
                    }
                    //Create and give our pipe server info for requests (Message mode and security where the system has them)
                    Server = new NamedPipeServerStream("UjAPI_App", PipeDirection.In, 100, pipeSecurity != null ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, pipeSecurity);
                    //Wait for client to connect and start connecting
                    Server.WaitForConnection();

                    // A connection made by MainMenu_FormClosing's FakeClient only releases
                    // WaitForConnection, and the thread then stops instead of reading.
                    if (FakeClient != null)
                        break;

                    using (StreamReader reader = new StreamReader(Server))
                    {
                        ProcessCommands(reader);
                    }

                    Server.Dispose();
                }
                catch (Exception)
                {
                    //There was an error opening the pipe; an error with a request drops that request alone
                    if (Server == null || Server.IsConnected == false)
                        break;
                    Server.Dispose();
                }
            }
        }
        /// <summary>
        /// Turns command-line arguments into the line format ProcessCommands reads. Options that
        /// take a value end with a space so the next argument joins their line, and other arguments
        /// end their line. For example, "-ujapi", "dev", "-window", "-loadfile", "a.w3x" gives
        /// "-ujapi dev", "-window", "-loadfile a.w3x". A dash argument right after such an option
        /// first closes that option's line.
        /// </summary>
        string GetLaunchData(string[] args)
        {
            string lnchData = "";
            foreach (string arg in args)
            {
                // Closes an option that took no value, so "-launch" followed by "-window" becomes
                // two lines rather than one.
                if (arg.StartsWith("-") && lnchData.EndsWith(" "))
                    lnchData = lnchData.TrimEnd() + "\n";
                if (arg.Contains("-loadfile") || arg.Contains("-ujapi") || arg.Contains("-lua") || arg.Contains("-launch") || arg.Contains("-gamepath") || arg.Contains("-editorpath"))
                    lnchData += arg + " ";
                else
                    lnchData += arg + "\n";
            }
            return lnchData;
        }

        /// <summary>
        /// Returns true when this process has no more to do and the caller closes it: the update
        /// step finished, or the arguments went to a running instance. Returns false when this
        /// instance continues, after parsing the arguments itself.
        /// </summary>
        private bool ProcessStartUp(string[] args)
        {
            if (args.Length < 1)
                return false;

            // Update mode, which runs in the "Old" copy made by CheckForUpdates: unpack the zip
            // next to the exe, delete it, start the exe without "Old" in its name and close.
            if(Array.IndexOf<string>(args, "-justdoupdate") > -1)
            {
                string tempFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "UjAPI_Update.zip");
                ZipArchive archive = ZipFile.Open(tempFile, ZipArchiveMode.Read);

                if(archive != null)
                {
                    string currentDir = Path.GetDirectoryName(Application.ExecutablePath);
                    DirectoryInfo directory = Directory.CreateDirectory(currentDir);
                    string destinationDirectoryFullName = directory.FullName;

                    foreach (ZipArchiveEntry file in archive.Entries)
                    {
                        // Each entry is resolved to a full path and must stay under the exe's
                        // folder, or the whole update stops with an exception.
                        string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullName, file.FullName));

                        if (!completeFileName.StartsWith(destinationDirectoryFullName, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                        }

                        // Entries with an empty Name are folder entries; only their folder is
                        // created.
                        if (file.Name == "")
                        {
                            // Assuming Empty for Directory
                            Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                            continue;
                        }

                        // A new file's folder may be new too, and not every archive lists its folders
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                            // An error on one entry is caught, so the remaining entries are still
                            // extracted.
                            using (Stream st = new FileStream(completeFileName, FileMode.OpenOrCreate))
                            {
                                st.Close();
                                file.ExtractToFile(completeFileName, true);
                            }
                        }
                        catch (Exception) { }
                    }

                    archive.Dispose();

                    // Needed to delete files
                    File.Delete(tempFile);

                    tempFile = "";

                    string fullPath = Assembly.GetExecutingAssembly().Location;
                    string destPath = Path.GetFileName(fullPath);
                    // Every "Old" is removed from the file name, so "LauncherOld.exe" gives
                    // "Launcher.exe" in the same folder.
                    destPath = Path.Combine(Path.GetDirectoryName(fullPath), destPath.Replace("Old", ""));

                    // Start our new application
                    // Restart our new application
                    Process newProcess = new Process();
                    newProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                    newProcess.StartInfo.FileName = destPath;
                    newProcess.StartInfo.Arguments = "";
                    newProcess.Start();
                    Close();
                    return true;
                }
            }

            // Create our launch data to send to our already running process
            string lnchData = GetLaunchData(args);

            try
            {
                //We wish to find out if we already have another process open and if so send our data to it: its pipe takes our connection
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", "UjAPI_App", PipeDirection.Out))
                {
                    // Waits 100 ms for a listening instance. A TimeoutException means none is
                    // listening and this process handles the arguments itself; any other error
                    // closes the window and returns false.
                    pipeClient.Connect(100);
                    using (StreamWriter writer = new StreamWriter(pipeClient))
                    {
                        writer.Write(lnchData);
                    }
                }
                // The running instance now owns the request, so the caller closes this one.
                return true;
            }
            catch (TimeoutException) { }
            catch (Exception) { Close(); return false; }

            // Runs on the UI thread before the pipe thread exists; the text is wrapped in a
            // MemoryStream so ProcessCommands parses it exactly as it parses pipe data.
            try
            {
                //Slightly ghetto way of getting our startup data regardless of admin or not
                Encoding encoding = Encoding.UTF8;
                //Convert our request into byte array then into memorystream so we can make it into a stream for our streamreader
                using (MemoryStream stream = new MemoryStream(encoding.GetBytes(lnchData)))
                {
                    //Start listening for client requests
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        ProcessCommands(reader);
                    }
                }
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
            }

            return false;
        }

        /// <summary>
        /// Loads the two config flags into the checkboxes and deletes any leftover "Old" exe, then,
        /// if allowed and online, compares the latest release with this assembly's version. After
        /// the user agrees, it copies this exe to the "Old" name, downloads the zip beside it, and
        /// when the download completes starts the copy with "-justdoupdate" and closes. Setting
        /// Checked here raises CheckedChanged, which saves the value again, only when it changes.
        /// </summary>
        void CheckForUpdates(bool isManual = false)
        {
            var data = m_Settings.LoadConfig();
            AutoUpdater_CB.Checked = data.GetSetting(Settings.UJAPISection, "CheckForUpdates", false);
            HideToTray_CB.Checked = data.GetSetting(Settings.UJAPISection, "IsHideToTray", false);
            // Clean Up old exe if available after update
            string currentPath = Assembly.GetExecutingAssembly().Location;
            // For "Launcher.exe" this is "LauncherOld.exe", the name the update mode strips back
            // to the original.
            string destPath = Path.Combine(Path.GetDirectoryName(currentPath), Path.GetFileNameWithoutExtension(currentPath) + "Old.exe");
            if (File.Exists(destPath))
                File.Delete(destPath);

            // We don't want to check for updates for this instance or if auto update has been disabled
            if (!isManual && AutoUpdater_CB.Checked == false)
                return;

            // Don't bother trying to check for updates if we have no internet
            if (GitHubAPI.CheckForInternetConnection(1000) == false)
                return;

            int needsUpdate = 0;
            gitReleaseData = new GitHubAPI.ReleaseData("https://github.com", "ValvaZo", "UjAPI");
            if (gitReleaseData.FileVersion > m_AssemblyName.Version)
                needsUpdate = 1;

            if (needsUpdate <= 0)
                return;

            // Tabs are stripped from the release notes before they are shown.
            string changeLog = gitReleaseData.WhatsNew.Replace("\t", string.Empty);

            UpdateCheckerForm updateCheckerForm = new UpdateCheckerForm();
            updateCheckerForm.SetChangeLogText(changeLog);
            // If Yes button is not pressed cancel download
            if (updateCheckerForm.ShowDialog() != DialogResult.Yes)
                return;


            // Copy our exe beside us as the updater
            var bytes = File.ReadAllBytes(currentPath);
            // The updater runs from this copy, so the extraction does not run from the file it may
            // overwrite.
            File.WriteAllBytes(destPath, bytes);

            Process updater = new Process();
            updater.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            updater.StartInfo.FileName = destPath;
            updater.StartInfo.Arguments = "-justdoupdate";

            // Download the update
            var client = new WebClient();
            string downloadLink = gitReleaseData.DownloadUrl;

            // Without a link the check ends here, leaving the copy in place; the next
            // CheckForUpdates call deletes it.
            if (downloadLink == null)
                return;

            string destFile = Path.Combine(Path.GetDirectoryName(currentPath), "UjAPI_Update.zip");
            // A zip left from an earlier download is removed first.
            if (File.Exists(destFile))
                File.Delete(destFile);

            UpdateDownloaderForm updaterForm = new UpdateDownloaderForm();
            updaterForm.Show(this);

            // Handlers are attached before the download starts, so no progress or completion event
            // is missed.
            client.DownloadProgressChanged += (s, e) => updaterForm.SetProgressState(e.BytesReceived, e.TotalBytesToReceive);
            client.DownloadFileCompleted += (s, e) =>
            {
                // A failed or cancelled download leaves no archive to update from
                if (e.Error != null || e.Cancelled)
                {
                    updaterForm.Close();
                    return;
                }
                updaterForm.SetProgressFinished();
                // The finished state stays on screen for one second before the updater starts and
                // this window closes.
                Thread.Sleep(1000);
                updater.Start();
                Close();
            };

            // The returned task is not awaited; completion is handled only through
            // DownloadFileCompleted.
            client.DownloadFileTaskAsync(new Uri(downloadLink), destFile);
        }

        /// <summary>
        /// Decides whether this instance stays open. It may relaunch itself elevated, forward or
        /// apply its arguments, or close when another instance exists. Only a surviving instance
        /// checks for updates, builds the tray menu and starts listening on the pipe, in that
        /// order.
        /// </summary>
        private void MainMenu_Load(object sender, EventArgs e)
        {
            // Load once (Mono raises it again when the window is made anew, e.g. hidden to the tray)
            if (m_AssemblyName != null)
                return;
            //Don't duplicate our process
            m_AssemblyName = Assembly.GetExecutingAssembly().GetName();
            // Other processes with the assembly's name count as another instance of the launcher.
            Process[] processes = Process.GetProcessesByName(m_AssemblyName.Name);
            Process currentProcess = Process.GetCurrentProcess();

            bool isOpen = false;

            foreach (Process process in processes)
            {
                if (process.Id != currentProcess.Id)
                    isOpen = true;
            }

            var args = Environment.GetCommandLineArgs();
            // With no other instance and no admin rights, the launcher restarts itself through the
            // "runas" verb with the same arguments and this copy closes. When another instance
            // exists, elevation is skipped so the arguments can go through the pipe.
            if (!isOpen && !ProcessAPI.IsAdministrator())
            {
                ProcessStartInfo info = new ProcessStartInfo(currentProcess.MainModule.FileName);
                info.UseShellExecute = true;
                info.Verb = "runas";
                //if no args don't add anything from here
                foreach (string arg in args)
                    info.Arguments += $" \"{Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1")}\"";
                try
                {
                    Process.Start(info);
                }
                catch (Win32Exception) { }                
                Close();
                return;
            }

            if (ProcessStartUp(args))
            {
                Close();
                return;
            }

            if (ProcessAPI.IsAdministrator())
                Process.EnterDebugMode();

            LVersion.Text += m_AssemblyName.Version.ToString(4);
            // Close if another UJAPI process already exists
            if (isOpen)
            {
                // Reached when another instance exists but the pipe connection timed out, after
                // the arguments were applied locally.
                Close();
                return;
            }

            CheckForUpdates();
            OnTrayInit();

            OnStartPipe();
        }

        private void BCheckUpdates_Click(object sender, EventArgs e)
        {
            CheckForUpdates(true);
        }

        /// <summary>
        /// The checkbox Tag is the config key ("IsHideToTray", "CheckForUpdates"), and each change
        /// is saved at once; a box without a Tag saves nothing.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (sender.GetType() != typeof(CheckBox))
                return;

            CheckBox checkBox = (CheckBox)sender;
            string checkBoxType = checkBox.Tag != null ? checkBox.Tag.ToString() : "";
            if (checkBoxType != "")
            {
                var data = m_Settings.LoadConfig();
                data.SetSetting(Settings.UJAPISection, checkBoxType, checkBox.Checked);
                m_Settings.SaveConfig();
            }
        }

        /// <summary>
        /// Hides the tray icon, then, if the pipe server is still waiting, connects FakeClient so
        /// WaitForConnection returns and OnReadPipe exits, and finally aborts the reader thread.
        /// </summary>
        private void MainMenu_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Mono's NotifyIcon does not join the components that Dispose clears, and a shown one hangs the exit
            trayIcon.Visible = false;
            if (Server != null)
            {
                //If it's the last connection connect to it so we can clear it
                if(Server.IsConnected == false)
                {
                    FakeClient = new NamedPipeClientStream(".", "UjAPI_App", PipeDirection.Out);
                    // Connect with no timeout blocks until the server accepts, which releases the
                    // reader's WaitForConnection.
                    FakeClient.Connect();
                    if (Server.IsConnected)
                        Server.Disconnect();
                    Server.Dispose();
                    FakeClient.Dispose();
                }
                PipeReaderThread.Abort();
                return;
            }
        }

        void OnTrayInit()
        {
            // Tray menu: launch game, launch editor, a separator, and Close, which closes the main
            // window.
            trayIcon.ContextMenuStrip = new ContextMenuStrip();
            ToolStripItem e = trayIcon.ContextMenuStrip.Items.Add("Launch Warcraft");
            e.Click += TrayLaunchWarcraft;
            e = trayIcon.ContextMenuStrip.Items.Add("Launch World Editor");
            e.Click += TrayLaunchWorldEditor;
            trayIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            e = trayIcon.ContextMenuStrip.Items.Add("Close");
            e.Click += TrayClose;
        }

        void TrayLaunchWarcraft(object Sender, EventArgs e)
        {
            LaunchApp(m_Settings, "WC3");
        }

        void TrayLaunchWorldEditor(object Sender, EventArgs e)
        {
            LaunchApp(m_Settings, "WE");
        }

        void TrayClose(object Sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the tray icon, shows a balloon only after startup, then removes the window from
        /// the taskbar and hides it.
        /// </summary>
        void TrayMinimise()
        {
            trayIcon.Visible = true;
            if(!IsStartup)
            {
                trayIcon.BalloonTipText = "App minimised to background.";
                trayIcon.BalloonTipTitle = "";
                trayIcon.ShowBalloonTip(100);
            }
            ShowInTaskbar = false;
            Hide();
        }

        /// <summary>
        /// Reverses TrayMinimise and returns the window to the normal state.
        /// </summary>
        void TrayMaximise()
        {
            trayIcon.Visible = false;
            ShowInTaskbar = true;
            Show();
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Minimising moves the window to the tray only after startup and only when
        /// LauncherSettings has IsHideToTray; a resize that leaves the window Normal restores it
        /// and hides the tray icon.
        /// </summary>
        private void MainMenu_Resize(object sender, EventArgs e)
        {
            if (!IsStartup)
            {
                if (m_Settings.LauncherSettings.Get<bool>("IsHideToTray") && FormWindowState.Minimized == WindowState)
                {
                    TrayMinimise();
                    // Hidden to the tray: Mono reads WindowState as Normal once the window is hidden
                    return;
                }
            }

            if(WindowState == FormWindowState.Normal)
            {
                TrayMaximise();
            }
        }

        private void trayIcon_Click(object sender, EventArgs e)
        {

        }

        private void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            TrayMaximise();
        }
    }

    /// <summary>
    /// Typed reads for the string-to-object option dictionaries used in ProcessCommands and
    /// MainMenu_Resize.
    /// </summary>
    static class DictionaryEx
    {
        /// <summary>
        /// A missing key gives default(T), which is false for bool and null for string; a stored
        /// value of another type makes the cast throw. Get&lt;bool&gt;("IsLaunch") on the default
        /// entry returns false.
        /// </summary>
        public static T Get<T>(this Dictionary<string, object> dictionary, string key)
        {
            object result = null;
            if(dictionary.TryGetValue(key, out result))
                return (T)result;

            return default(T);
        }
    }
}
