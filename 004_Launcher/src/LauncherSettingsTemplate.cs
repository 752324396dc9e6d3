using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Launcher
{
    // Edits one section of the config per call to AddSection; the World Editor's settings, and the base of WarcraftSettings
    public class LauncherSettingsTemplate : Form
    {
        protected readonly Settings m_Settings;
        private readonly List<Tuple<string, string, Control>> m_Fields = new List<Tuple<string, string, Control>>();
        private readonly Button m_Save = new Button { Text = "Save", Size = new Size(90, 30) };
        private int m_Top = 10;

        public LauncherSettingsTemplate(in Settings settings)
        {
            m_Settings = settings;
            Text = "World Editor Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            m_Save.Click += (sender, e) => { Save(); Close(); };
            AcceptButton = m_Save;
            Controls.Add(m_Save);
            AddSection(settings.Command == "WARCRAFT" ? Settings.WC3Section : Settings.WESection);
        }

        protected void AddSection(string section)
        {
            Controls.Add(new Label { Text = section, Font = new Font(Font, FontStyle.Bold), Location = new Point(10, m_Top), AutoSize = true });
            m_Top += 25;
            foreach (var value in m_Settings.LoadConfig().Section(section))
            {
                Control field = value.Value is bool isSet
                    ? (Control)new CheckBox { Checked = isSet, Text = value.Key, AutoSize = true, Location = new Point(20, m_Top) }
                    : new TextBox { Text = (string)value.Value, Location = new Point(130, m_Top), Width = 300 };
                if (field is TextBox)
                    Controls.Add(new Label { Text = value.Key, Location = new Point(20, m_Top + 3), AutoSize = true });
                Controls.Add(field);
                m_Fields.Add(Tuple.Create(section, value.Key, field));
                m_Top += 28;
            }
            m_Save.Location = new Point(340, m_Top + 5);
            ClientSize = new Size(445, m_Top + 45);
        }

        private void Save()
        {
            Config config = m_Settings.LoadConfig();
            foreach (var field in m_Fields)
            {
                if (field.Item3 is CheckBox checkBox)
                    config.SetSetting(field.Item1, field.Item2, checkBox.Checked);
                else
                    config.SetSetting(field.Item1, field.Item2, field.Item3.Text);
            }
            m_Settings.SaveConfig();
        }
    }
}
