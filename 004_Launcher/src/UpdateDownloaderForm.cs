using System.Drawing;
using System.Windows.Forms;

namespace Launcher
{
    public class UpdateDownloaderForm : Form
    {
        private readonly ProgressBar m_Progress = new ProgressBar { Bounds = new Rectangle(10, 10, 360, 25) };
        private readonly Label m_State = new Label { Text = "Downloading...", Bounds = new Rectangle(10, 45, 360, 20) };

        public UpdateDownloaderForm()
        {
            Text = "Downloading Update";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 75);
            Controls.Add(m_Progress);
            Controls.Add(m_State);
        }

        // The total is -1 when the server gives no length
        public void SetProgressState(long bytesReceived, long totalBytes)
        {
            m_Progress.Value = totalBytes > 0 ? (int)(bytesReceived * 100 / totalBytes) : 0;
            m_State.Text = totalBytes > 0 ? $"{bytesReceived / 1024} / {totalBytes / 1024} KB" : $"{bytesReceived / 1024} KB";
        }

        public void SetProgressFinished()
        {
            m_Progress.Value = 100;
            m_State.Text = "Download finished, restarting...";
        }
    }
}
