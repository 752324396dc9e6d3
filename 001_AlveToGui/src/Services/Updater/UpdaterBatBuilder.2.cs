using AlveTo.Gui.Models;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AlveTo.Gui.Services.Updater
{
    public class UpdaterBatBuilder
    {
        private string _applicationHome;
        private StringBuilder _batResult = new StringBuilder();

        public bool IsAnyFileLocked { get; private set; }

        public bool IsAnyFileElevationRequired { get; private set; }

        public bool CommandErrorAsFatal { get; set; } = true;

        public UpdaterBatBuilder(string applicationHome)
        {
            IsAnyFileElevationRequired = false;
            IsAnyFileLocked = false;
            _applicationHome = applicationHome;
        }

        public void AppendUpdateFiles(UpdaterManifest manifest, string srcPath)
        {
            foreach (var file in manifest.changes)
            {
                var filePath = file.Key.Replace('/', '\\');
                var srcFilePath = file.Value?.Replace('/', '\\'); 
                if (Path.IsPathRooted(filePath) || ("\\" + filePath + "\\").Contains("\\..\\"))
                    continue;
                if ((srcFilePath != null) && (Path.IsPathRooted(srcFilePath) || ("\\" + srcFilePath + "\\").Contains("\\..\\")))
                    continue;
                TestLockAndAccess(Path.Combine(_applicationHome, filePath));
                if (srcFilePath != null)
                {
                    AppendCommandLine("echo F | XCOPY \"" + Path.Combine(srcPath, srcFilePath) + "\" \"" + Path.Combine(_applicationHome, filePath) + "\" /Y ");
                }
                else
                {
                    AppendCommandLine("DEL \"" + Path.Combine(_applicationHome, filePath) + "\" /Q ");
                }
            }
        }

        public void AppendDeleteFileBatCommand(string folder)
        {
            AppendCommandLine("del /Q \""  + folder + "\"");
        }

        public void AppendTaskKillBatCommand(string processName)
        {
            AppendCommandLine("taskkill /f /im \"" + processName + "\"");
        }

        public void AppendDeleteFolderBatCommand(string folder)
        {
            AppendCommandLine("RD /S /Q \"" + folder + "\"");
        }

        public void CheckLockAndAccess()
        {
            if (!Directory.Exists(_applicationHome))
                return;
            foreach (var filePath in Directory.EnumerateFiles(_applicationHome, "*", SearchOption.AllDirectories))
            {
                TestLockAndAccess(filePath);
            }
        }

        private void TestLockAndAccess(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            try
            {
                using (var fo = File.Open(filePath, FileMode.Append, FileAccess.Write))
                {}
            }
            catch (UnauthorizedAccessException)
            {
                IsAnyFileElevationRequired = true;
            }
            catch (FileNotFoundException)
            { }
            catch (IOException)
            {
                IsAnyFileLocked = true;
            }
        }

        private void AppendCommandLine(string commandLine)
        {
            _batResult.AppendLine(commandLine.Replace("%", "%%"));
            if (CommandErrorAsFatal)
            {
                _batResult.AppendLine("if %errorlevel% neq 0 exit /b %errorlevel%");
            }
        }

        public override string ToString()
        {
            return _batResult.ToString();
        }
    }
}
