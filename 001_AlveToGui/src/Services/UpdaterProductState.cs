/*
 * Updater lifecycle states, including check and download errors; None is the default value 0.
 */
using System.Windows;

namespace AlveTo.Gui.Services
{
    public enum UpdaterProductState
    {
        None, NotChecked, Checking, CheckError, Actual, Deprecated,
        Downloading, DownloadError, ReadyToInstall
    }
}
