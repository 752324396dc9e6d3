/*
 * Looks a window up by its exact title and activates it through user32; on other systems, or when
 * no window has that title, nothing happens.
 */
using System;
using System.Runtime.InteropServices;

namespace AlveTo.Connector.Utils
{
    /// <summary>
    /// Brings a top-level window to the front (Windows only; elsewhere it does nothing).
    /// </summary>
    public static class WindowUtils
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        public static void SwitchToThisWindow(string windowTitle)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            // A null class name makes FindWindow match on the title alone; IntPtr.Zero means no
            // match.
            IntPtr hWnd = FindWindow(null, windowTitle);
            if (hWnd != IntPtr.Zero)
            {
                SwitchToThisWindow(hWnd, true);
            }
        }
    }
}
