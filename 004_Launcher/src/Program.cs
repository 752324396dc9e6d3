using System;
using System.Windows.Forms;

namespace Launcher
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainMenu mainMenu = new MainMenu();
            // The menu may have closed itself while starting (second copy, update, relaunch)
            if (!mainMenu.IsDisposed)
                Application.Run(mainMenu);
        }
    }
}
