using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Launcher
{
    public class Warcraft
    {
        public const string Library = "uj_api.dll";
        public const string LuaLibrary = "uj_lua.dll";
        private static readonly string[] s_ExeNames = { "war3.exe", "Warcraft III.exe", "Frozen Throne.exe" };

        public Process Create(ref Settings settings, bool waitForExit)
        {
            var wc3 = settings.WC3Settings;
            var lua = settings.LuaSettings;
            // One game at a time unless multi window is set
            ArrayList started = MainMenu.Instance?.WC3List ?? new ArrayList();
            if (!wc3.Get<bool>("IsMultiWindow") && started.Cast<Process>().Any(process => !process.HasExited))
                return null;

            var flags = new Dictionary<string, bool>
            {
                { "UJAPI_DEV", wc3.Get<bool>("IsDevMode") },
                { "UJAPI_LUA_DEV", lua.Get<bool>("IsDevMode") },
                { "UJAPI_LUA_CONSOLE", lua.Get<bool>("IsConsole") },
                { "UJAPI_LUA_NOWARNINGS", lua.Get<bool>("IsNoWarnings") },
            };
            Process game = ProcessAPI.StartApp(wc3.Get<string>("InstallPath"), s_ExeNames, wc3.Get<string>("LaunchArgs"), settings.ExeHandle, flags);
            if (game == null)
                return null;
            started.Add(game);

            if (wc3.Get<bool>("IsLoadLibrary"))
                ProcessAPI.LoadLibrary(game, Library);
            if (lua.Get<bool>("IsLoadLibrary"))
                ProcessAPI.LoadLibrary(game, LuaLibrary);
            if (waitForExit)
                game.WaitForExit();
            return game;
        }
    }
}
