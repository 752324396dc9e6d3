// Stand-in for the game executable (and the World Editor): it records how it was started and stays running
// until it is killed or a file named "stop" appears beside it.
using System;
using System.IO;
using System.Threading;

namespace StandIn.Game
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var exe = Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
            var folder = Path.GetDirectoryName(exe);
            var log = Environment.GetEnvironmentVariable("GAME_STANDIN_LOG") ?? Path.Combine(folder, "game.log");
            // one line a start: exe file name, working folder, then each argument, separated by tabs
            var line = Path.GetFileName(exe) + "\t" + Environment.CurrentDirectory + "\t" + string.Join("\t", args);
            File.AppendAllText(log, line + Environment.NewLine);
            var stop = Path.Combine(folder, "stop");
            while (!File.Exists(stop))
            {
                Thread.Sleep(100);
            }
            return 0;
        }
    }
}
