using AlveTo.Gui.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AlveTo.Gui.Services.Updater
{
    sealed partial class UjApiProduct : UpdaterProduct
    {
        public static string UjApiPath => Path.Combine(Directory.GetParent(Assembly.GetEntryAssembly().Location).ToString(), "UjApi");
        public static string UjApiExecutable => "UjAPILauncher.exe";
        public static string Version
        {
            get
            {
                try
                {
                    return FileVersionInfo.GetVersionInfo(Path.Combine(UjApiPath, UjApiExecutable)).ProductVersion;
                }
                catch(Exception e)
                {
                    return "0.0.0.0";
                }
            }
        }

        public override string ProductId => "ujapi";
        public override string CurrentVersion => Version;
        public override bool CanSeparate => true;

        public UjApiProduct(UpdaterService updater) : base(updater)
        {
            if(this.CurrentVersion == "0.0.0.0")
                State = UpdaterProductState.None;
            else
                State = UpdaterProductState.NotChecked;
        }

        public override UpdaterBatBuilder GetUpdateBat(string logFileName = null)
        {
            if (State != UpdaterProductState.ReadyToInstall)
                throw new InvalidOperationException("Product not ready for update");

            var srcPath = Path.Combine(TempPath, "data");
            Utils.UnzipArchive(UpdateArchivePath, srcPath);
            var manifest = JsonConvert.DeserializeObject<UpdaterManifest>(File.ReadAllText(Path.Combine(srcPath, "_manifest.json")));


            // The script is rooted at the UjApi folder, so manifest paths resolve inside it. No
            // processes are ended and no lock scan is made before copying.
            UpdaterBatBuilder updaterBat = new UpdaterBatBuilder(UjApiPath);

            // log configure
            if (App.Current.SettingsService.GeneralConfigurationModel.EnableSaveLogs && Directory.Exists(App.Current.LoggerService.LogPath) && logFileName != null)
            {
                updaterBat.LogFilePath = Path.Combine(App.Current.LoggerService.LogPath, logFileName);
                if (File.Exists(updaterBat.LogFilePath))
                    updaterBat.AppendDeleteFileBatCommand(updaterBat.LogFilePath);
            }

            // bat build
            updaterBat.AppendUpdateFiles(manifest, srcPath);

            return updaterBat;
        }

        public override UpdaterBatBuilder GetUninstallBat(string logFileName = null)
        {
            if (State == UpdaterProductState.None)
                throw new InvalidOperationException("Product not installed");


            UpdaterBatBuilder updaterBat = new UpdaterBatBuilder(UjApiPath);

            // log configure
            if (App.Current.SettingsService.GeneralConfigurationModel.EnableSaveLogs && Directory.Exists(App.Current.LoggerService.LogPath) && logFileName != null)
            {
                updaterBat.LogFilePath = Path.Combine(App.Current.LoggerService.LogPath, logFileName);
                if (File.Exists(updaterBat.LogFilePath))
                    updaterBat.AppendDeleteFileBatCommand(updaterBat.LogFilePath);
            }

            updaterBat.CheckLockAndAccess();

            // Locked files mean the launcher or the game is running. Those taskkills may fail when
            // a process is absent, so their errors are not fatal.
            if (updaterBat.IsAnyFileLocked)
            {
                updaterBat.CommandErrorAsFatal = false;
                updaterBat.AppendTaskKillBatCommand(UjApiProduct.UjApiExecutable);
                updaterBat.AppendTaskKillBatCommand("war3.exe");
                updaterBat.AppendTaskKillBatCommand("Warcraft III.exe");
                updaterBat.CommandErrorAsFatal = true;
            }

            if (Directory.Exists(UjApiPath))
                updaterBat.AppendDeleteFolderBatCommand(UjApiPath);

            // The temp folder is created first so the RD command always finds it; with fatal
            // errors on, a missing folder would send the script to the error label.
            Directory.CreateDirectory(TempPath);
            updaterBat.AppendDeleteFolderBatCommand(TempPath);

            return updaterBat;
        }
    }
}
