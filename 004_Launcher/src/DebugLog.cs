using System.Windows.Forms;

namespace Launcher
{
    public class DebugLog : Form
    {
        public DebugLog()
        {
            Text = "UjAPI Debug Log";
        }
    }
}
