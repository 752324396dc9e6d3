using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;
using NLog;

namespace AlveTo.Gui.Services
{
    /// <summary>
    /// The URL protocol (Protocol://addgame…, launchgame…) in the machine's classes of the Windows
    /// registry, which only an elevated copy may change. A copy that is not elevated starts an
    /// elevated one with the register or unregister link; that copy's answer comes back through
    /// the InstanceManager as a RegisterStateMessage.
    /// </summary>
    public static class RegisterProtocolService
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static string Protocol => "alveto";

        private static string Command => $"\"{Process.GetCurrentProcess().MainModule.FileName}\" \"%1\"";

        public static bool RegisterProtocol()
        {
            if (!Utils.IsElevated)
                return StartElevated("register");

            using var key = Registry.ClassesRoot.CreateSubKey(Protocol);
            key.SetValue("", "URL:" + Protocol + " Protocol");
            key.SetValue("URL Protocol", "");
            using var command = key.CreateSubKey(@"shell\open\command");
            command.SetValue("", Command);
            return true;
        }

        public static bool UnregisterProtocol()
        {
            if (!Utils.IsElevated)
                return StartElevated("unregister");

            Registry.ClassesRoot.DeleteSubKeyTree(Protocol, false);
            return true;
        }

        /// <summary>
        /// True when the protocol opens this program.
        /// </summary>
        public static bool IsRegisteredProtocol()
        {
            using var command = Registry.ClassesRoot.OpenSubKey(Protocol + @"\shell\open\command");
            return Command.Equals(command?.GetValue("") as string, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false: the change is not made yet, and its result comes back as a message.
        /// </summary>
        private static bool StartElevated(string action)
        {
            try
            {
                Utils.RunProcess(Process.GetCurrentProcess().MainModule.FileName, new[] { Protocol + "://" + action }, true);
            }
            catch (Win32Exception e)
            {
                // The user declined the elevation.
                log.Warn(e, "Elevated copy not started");
            }
            return false;
        }
    }
}
