using System;
using System.Drawing;
using System.Windows.Forms;

namespace Launcher
{
    public class UpdateCheckerForm : Form
    {
        private readonly TextBox m_ChangeLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Bounds = new Rectangle(10, 35, 400, 200) };

        public UpdateCheckerForm()
        {
            Text = "UjAPI Update";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 285);
            Controls.Add(new Label { Text = "A new version is available. Download and install it?", Bounds = new Rectangle(10, 10, 400, 20) });
            Controls.Add(m_ChangeLog);
            Controls.Add(new Button { Text = "Yes", DialogResult = DialogResult.Yes, Bounds = new Rectangle(240, 245, 80, 30) });
            Controls.Add(new Button { Text = "No", DialogResult = DialogResult.No, Bounds = new Rectangle(330, 245, 80, 30) });
        }

        public void SetChangeLogText(string text)
        {
            m_ChangeLog.Text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
