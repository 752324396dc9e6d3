/*
 * Builds the update script for the connector application itself, which can be updated but never
 * uninstalled on its own.
 */
using AlveTo.Gui.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace AlveTo.Gui.Services.Updater
{
    sealed partial class ConnectorProduct : UpdaterProduct
    {
        public override UpdaterBatBuilder GetUpdateBatPart()
        {
            // Only a product in ReadyToInstall has an archive to unpack; any other state throws.
            if (State != UpdaterProductState.ReadyToInstall)
                throw new InvalidOperationException("Product not ready for update");
            var tempDataPath = Path.Combine(TempPath, "data");
            // Unpacks into TempPath/data and reads _manifest.json from there; manifest and
            // unpacked folder both go to AppendUpdateFiles.
            Utils.UnzipArchive(UpdateArchivePath, tempDataPath);
            var manifest = JsonConvert.DeserializeObject<UpdaterManifest>(File.ReadAllText(Path.Combine(tempDataPath, "_manifest.json")));
            var result = new UpdaterBatBuilder(App.Current.ApplicationPath);
            // The script first kills the running program by its executable's file name, since its
            // files under ApplicationPath get replaced.
            result.AppendTaskKillBatCommand(Path.GetFileName(Assembly.GetEntryAssembly().Location));
            result.CheckLockAndAccess();
            // Lock files
            if (result.IsAnyFileLocked)
            {
                // Killing the game fails when it is not running, so errors are non-fatal for these
                // two commands only and fatal again afterwards.
                result.CommandErrorAsFatal = false;
                result.AppendTaskKillBatCommand("war3.exe");
                result.AppendTaskKillBatCommand("Warcraft III.exe");
                result.CommandErrorAsFatal = true;
            }
            result.AppendUpdateFiles(manifest, tempDataPath);
            return result;
        }

        public override bool UninstallProduct()
        {
            throw new InvalidOperationException("This module is not separable");
        }
    }
}
