using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace AlveTo.Gui
{
    public static class Utils
    {
        public static bool IsElevated => Environment.IsPrivilegedProcess;

        /// <summary>
        /// Elevated runs go through the shell with the "runas" verb, so Windows asks the user.
        /// </summary>
        public static Process RunProcess(string fileName, string[] args, bool elevated)
        {
            var startInfo = new ProcessStartInfo(fileName)
            {
                UseShellExecute = elevated,
                Verb = elevated ? "runas" : "",
                CreateNoWindow = !elevated
            };
            foreach (var arg in args)
                startInfo.ArgumentList.Add(arg);

            return Process.Start(startInfo);
        }

        public static void UnzipArchive(string zipPath, string targetDir)
        {
            ZipFile.ExtractToDirectory(zipPath, targetDir, true);
        }

        /// <summary>
        /// "Windows 7 …" on Windows 7 (version 6.1), else the system's own description.
        /// </summary>
        public static string getOSInfo()
        {
            var os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1)
                return "Windows 7 " + os.Version;
            return RuntimeInformation.OSDescription;
        }
    }
}
