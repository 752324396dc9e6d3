using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Launcher
{
    public static class ProcessAPI
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr OpenProcess(uint access, bool inheritHandle, int processId);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr VirtualAllocEx(IntPtr process, IntPtr address, uint size, uint allocationType, uint protect);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool WriteProcessMemory(IntPtr process, IntPtr address, byte[] buffer, uint size, out UIntPtr written);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GetModuleHandle(string moduleName);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr GetProcAddress(IntPtr module, string procName);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateRemoteThread(IntPtr process, IntPtr attributes, uint stackSize, IntPtr startAddress, IntPtr parameter, uint flags, IntPtr threadId);
        [DllImport("kernel32.dll")]
        static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        public static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static bool IsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        // Starts the first of the programs found in the folder; the launcher's window and the library flags go in its environment
        public static Process StartApp(string folder, string[] names, string args, IntPtr exeHandle, Dictionary<string, bool> flags)
        {
            string exe = names.Select(name => Path.Combine(folder, name)).FirstOrDefault(File.Exists);
            if (exe == null)
            {
                Console.WriteLine($"None of {string.Join(", ", names)} in \"{folder}\"");
                return null;
            }
            ProcessStartInfo info = new ProcessStartInfo(exe, args) { WorkingDirectory = folder, UseShellExecute = false };
            info.EnvironmentVariables["UJAPI_LAUNCHER"] = exeHandle.ToString();
            foreach (var flag in flags.Where(flag => flag.Value))
                info.EnvironmentVariables[flag.Key] = "1";
            return Process.Start(info);
        }

        // Loads a library from the launcher's folder into the process
        public static bool LoadLibrary(Process process, string library)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, library);
            if (!File.Exists(path))
            {
                Console.WriteLine($"Missing {path}");
                return false;
            }
            if (!IsWindows)
            {
                // Loading into another process is a Windows call: here we say what was asked
                Console.WriteLine($"inject {path} into {process.Id}");
                return true;
            }

            IntPtr handle = OpenProcess(0x1F0FFF, false, process.Id);
            byte[] name = Encoding.Unicode.GetBytes(path + "\0");
            IntPtr memory = VirtualAllocEx(handle, IntPtr.Zero, (uint)name.Length, 0x3000, 0x04);
            IntPtr thread = IntPtr.Zero;
            if (memory != IntPtr.Zero && WriteProcessMemory(handle, memory, name, (uint)name.Length, out _))
                thread = CreateRemoteThread(handle, IntPtr.Zero, 0, GetProcAddress(GetModuleHandle("kernel32.dll"), "LoadLibraryW"), memory, 0, IntPtr.Zero);
            bool isLoaded = thread != IntPtr.Zero && WaitForSingleObject(thread, 10000) == 0;
            CloseHandle(thread);
            CloseHandle(handle);
            return isLoaded;
        }
    }
}
