/*
 * Updates and uninstalls the separately installed UjApi folder; uninstalling builds a batch script
 * that kills locking processes and deletes the folders, then runs it and reports success by its
 * exit code.
 */
using AlveTo.Gui.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;

namespace AlveTo.Gui.Services.Updater
{
    sealed partial class UjApiProduct : UpdaterProduct
    {
        public override UpdaterBatBuilder GetUpdateBatPart()
        {
            // Same guard and unpack as the connector product, but the script targets UjApiPath.
            if (State != UpdaterProductState.ReadyToInstall)
                throw new InvalidOperationException("Product not ready for update");
            var tempDataPath = Path.Combine(TempPath, "data");
            Utils.UnzipArchive(UpdateArchivePath, tempDataPath);
            var manifest = JsonConvert.DeserializeObject<UpdaterManifest>(File.ReadAllText(Path.Combine(tempDataPath, "_manifest.json")));
            var result = new UpdaterBatBuilder(UjApiPath);
            result.AppendUpdateFiles(manifest, tempDataPath);
            return result;
        }

        public override bool UninstallProduct()
        {
            // Any state other than None counts as installed.
            if (State == UpdaterProductState.None)
                throw new InvalidOperationException("Product not installed");
            var result = new UpdaterBatBuilder(UjApiPath);
            result.CheckLockAndAccess();
            // Kill commands are added only when some file under UjApiPath is in use, and their
            // errors are non-fatal.
            if (result.IsAnyFileLocked)
            {
                result.CommandErrorAsFatal = false;
                result.AppendTaskKillBatCommand(UjApiExecutable);
                result.AppendTaskKillBatCommand("war3.exe");
                result.AppendTaskKillBatCommand("Warcraft III.exe");
                result.CommandErrorAsFatal = true;
            }
            if (Directory.Exists(UjApiPath))
            {
                result.AppendDeleteFolderBatCommand(UjApiPath);
            }
            // TempPath is created if missing so the script's delete of it always has a folder to
            // remove.
            Directory.CreateDirectory(TempPath);
            result.AppendDeleteFolderBatCommand(TempPath);
            string uninstallBatPath = Path.Combine(App.Current.UpdaterService.TempPath, ProductId + "-uninstall.bat");
            // The script is written in code page 866.
            File.WriteAllText(uninstallBatPath, result.ToString(), Encoding.GetEncoding(866));
            // Runs cmd /C on the script, elevated when a file is locked or needs elevation, and
            // waits; exit code 0 marks the product not installed, any other code leaves State
            // unchanged and returns false.
            using var process = Utils.RunProcess("cmd", new string[] { "/C", uninstallBatPath }, result.IsAnyFileLocked || result.IsAnyFileElevationRequired);
            process.WaitForExit();
            if (process.ExitCode == 0)
            {
                State = UpdaterProductState.None;
                return true;
            }
            return false;
        }
    }
}
