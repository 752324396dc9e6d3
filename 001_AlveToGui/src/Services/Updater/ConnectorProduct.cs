/*
 * Updater product for the application itself. It cannot be uninstalled on its own. Its update
 * script ends the running program, overwrites files in the application folder from the downloaded
 * archive and starts the program again. GetUpdateBat needs State to be ReadyToInstall, which
 * UpdaterProduct sets after a successful download.
 */
using AlveTo.Gui.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AlveTo.Gui.Services.Updater
{
    sealed partial class ConnectorProduct : UpdaterProduct
    {
        /// <summary>
        /// The entry assembly's version is the installed version sent to the update server.
        /// </summary>
        public static string Version => Assembly.GetEntryAssembly().GetName().Version.ToString();

        public override string ProductId => "connector";

        public override string CurrentVersion => Version;

        public override bool CanSeparate => false;

        public ConnectorProduct(UpdaterService updater) : base(updater)
        {
            State = UpdaterProductState.NotChecked;
        }

        public override UpdaterBatBuilder GetUpdateBat(string logFileName = null)
        {
            if (State != UpdaterProductState.ReadyToInstall)
                throw new InvalidOperationException("Product not ready for update");

            // The archive is unpacked into a data folder under TempPath, and its _manifest.json
            // lists which files to copy or delete.
            var srcPath = Path.Combine(TempPath, "data");
            Utils.UnzipArchive(UpdateArchivePath, srcPath);
            var manifest = JsonConvert.DeserializeObject<UpdaterManifest>(File.ReadAllText(Path.Combine(srcPath, "_manifest.json")));


            UpdaterBatBuilder updaterBat = new UpdaterBatBuilder(App.Current.ApplicationPath);

            // log configure
            if (App.Current.SettingsService.GeneralConfigurationModel.EnableSaveLogs && Directory.Exists(App.Current.LoggerService.LogPath) && logFileName != null)
            {
                updaterBat.LogFilePath = Path.Combine(App.Current.LoggerService.LogPath, logFileName);
                if (File.Exists(updaterBat.LogFilePath))
                    updaterBat.AppendDeleteFileBatCommand(updaterBat.LogFilePath);
            }

            // bat build

            // The running exe, not the entry assembly's .dll, is ended and started again.
            updaterBat.AppendTaskKillBatCommand(Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName));
            // Scans every file in the application folder. If any file cannot be opened for
            // writing, the game processes are ended too, and their taskkill failures do not jump
            // to the error label, since either game may not be running.
            updaterBat.CheckLockAndAccess();
            if (updaterBat.IsAnyFileLocked)
            {
                updaterBat.CommandErrorAsFatal = false;
                updaterBat.AppendTaskKillBatCommand("war3.exe");
                updaterBat.AppendTaskKillBatCommand("Warcraft III.exe");
                updaterBat.CommandErrorAsFatal = true;
            }
            updaterBat.AppendUpdateFiles(manifest, srcPath);
            updaterBat.AppendStartProgramBatCommand(Process.GetCurrentProcess().MainModule.FileName);

            return updaterBat;
        }

        public override UpdaterBatBuilder GetUninstallBat(string logFileName = null)
        {
            throw new InvalidOperationException("This module is not separable");
        }
    }
}
