using System.Collections.Generic;
using System.Diagnostics;

namespace Launcher
{
    internal class WorldEditor
    {
        private static readonly string[] s_ExeNames = { "worldedit.exe", "World Editor.exe" };

        public Process Create(ref Settings settings)
        {
            var we = settings.WESettings;
            // The editor sits in the game's folder unless its own is set
            string folder = we.Get<string>("InstallPath").Length != 0 ? we.Get<string>("InstallPath") : settings.WC3Settings.Get<string>("InstallPath");
            var flags = new Dictionary<string, bool> { { "UJAPI_DEV", we.Get<bool>("IsDevMode") } };
            Process editor = ProcessAPI.StartApp(folder, s_ExeNames, we.Get<string>("LaunchArgs"), settings.ExeHandle, flags);
            if (editor != null && we.Get<bool>("IsLoadLibrary"))
                ProcessAPI.LoadLibrary(editor, Warcraft.Library);
            return editor;
        }
    }
}
