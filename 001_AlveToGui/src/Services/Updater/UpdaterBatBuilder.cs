/*
 * Builds the text of a Windows batch script that performs an update or uninstall after the program
 * hands it off. Each Append method adds one command, optionally redirected to LogFilePath and
 * followed by an errorlevel check that jumps to the error label. ToString adds that label and
 * ErrorCommands at the end. Commands that touch files also probe them, so IsAnyFileLocked and
 * IsAnyFileElevationRequired tell the caller whether processes must be ended or rights raised.
 */
using AlveTo.Gui.Models;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AlveTo.Gui.Services.Updater
{
    public class UpdaterBatBuilder
    {
        /// <summary>
        /// Ends the script with the last error level. The success path also falls through into the
        /// error label and exits here.
        /// </summary>
        public const string ExitCommand = "EXIT /B %ERRORLEVEL%\r\nmsg %USERNAME% \"Execution error\"";

        public bool IsAnyFileLocked { get; private set;  }
        public bool IsAnyFileElevationRequired { get; private set; }

        private StringBuilder _batResult = new StringBuilder();
        private string _applicationHome;

        public bool CommandErrorAsFatal { get; set; } = true;

        public string ErrorCommands { get; set; }

        public string LogFilePath { get; set; }


        public UpdaterBatBuilder(string applicationHome)
        {
            IsAnyFileElevationRequired = false;
            IsAnyFileLocked = false;

            _applicationHome = applicationHome;
            ErrorCommands = ExitCommand;
        }

        public void AppendUpdateFiles(UpdaterManifest manifest, string srcPath)
        {
            // A trailing separator is forced so the prefix test matches whole folder names. With
            // home C:\App the prefix is C:\App\, so a manifest key ..\AppX\a.dll that resolves to
            // C:\AppX\a.dll is skipped.
            var homeFolder = Path.GetFullPath(_applicationHome).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var srcFolder = Path.GetFullPath(srcPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var change in manifest.changes)
            {
                // Keys are target paths and values are source paths inside the archive folder,
                // with slashes turned into backslashes. A null value means the target is deleted.
                var dest = change.Key.Replace('/', '\\');
                var src = change.Value?.Replace('/', '\\');
                // Полностью запрещаем пути вне папки приложения и вне папки архива ("..", корневые пути)
                if (!Path.GetFullPath(Path.Combine(_applicationHome, dest)).StartsWith(homeFolder, StringComparison.OrdinalIgnoreCase))
                    continue;
                if(src != null && !Path.GetFullPath(Path.Combine(srcPath, src)).StartsWith(srcFolder, StringComparison.OrdinalIgnoreCase))
                    continue;

                TestLockAndAccess(Path.Combine(_applicationHome, dest));

                if (src != null)
                {
                    // Piping F answers XCOPY's prompt asking whether the target is a file or a
                    // directory.
                    AppendCommandLine("echo F | XCOPY \"" + Path.Combine(srcPath, src) + "\" \"" + Path.Combine(_applicationHome, dest) + "\" /Y ");
                }
                else
                {
                    AppendCommandLine("DEL \"" + Path.Combine(_applicationHome, dest) + "\" /Q ");
                }
            }
        }

        public void AppendDeleteFileBatCommand(string file)
        {
            TestLockAndAccess(file);
            AppendCommandLine("del /Q \"" + file + "\"");
        }

        public void AppendTaskKillBatCommand(string processName)
        {
            AppendCommandLine("taskkill /f /im \"" + processName + "\"");
        }

        public void AppendDeleteFolderBatCommand(string folder)
        {
            AppendCommandLine("RD /S /Q \"" + folder + "\"");
        }

        public void AppendStartProgramBatCommand(string path)
        {
            AppendCommandLine("START \"\" \"" + path + "\"");
        }

        public void CheckLockAndAccess()
        {
            if (!Directory.Exists(_applicationHome))
                return;

            foreach (var file in Directory.EnumerateFiles(_applicationHome, "*", SearchOption.AllDirectories))
                TestLockAndAccess(file);
        }

        /// <summary>
        /// Opening for append and closing at once tests write access without changing the file.
        /// Access denied flags elevation, and any other I/O error flags a lock. A file that
        /// vanished after the existence check is ignored, because FileNotFoundException is caught
        /// before IOException.
        /// </summary>
        private void TestLockAndAccess(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            try
            {
                using (var writeStream = File.Open(filePath, FileMode.Append, FileAccess.Write)) { }
            }
            catch (UnauthorizedAccessException err)
            {
                IsAnyFileElevationRequired = true;
            }
            catch (FileNotFoundException err)
            {

            }
            catch (IOException err)
            {
                IsAnyFileLocked = true;
            }
        }

        private void AppendCommandLine(string commandLine)
        {

            if (LogFilePath != null)
                _batResult.AppendLine(commandLine + " >> \"" + LogFilePath + "\" ");
            else
                _batResult.AppendLine(commandLine);

            if (CommandErrorAsFatal)
                _batResult.AppendLine("if %errorlevel% neq 0 goto error");
        }

        public override string ToString()
        {
            var res = new StringBuilder(_batResult.ToString());

            res.AppendLine(":error");
            res.AppendLine(ErrorCommands);
            return res.ToString();
        }
    }
}
