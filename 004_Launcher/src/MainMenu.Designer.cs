using System.Security.Policy;

namespace Launcher
{
    partial class MainMenu
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainMenu));
            this.BTWarcraftLaunch = new System.Windows.Forms.Button();
            this.BTWELaunch = new System.Windows.Forms.Button();
            this.BTWESettings = new System.Windows.Forms.Button();
            this.BTWarcraftSettings = new System.Windows.Forms.Button();
            this.PBottomPanel = new System.Windows.Forms.Panel();
            this.LVersion = new System.Windows.Forms.Label();
            this.PMainMenu = new System.Windows.Forms.Panel();
            this.HideToTray_CB = new System.Windows.Forms.CheckBox();
            this.CheckForUpdatesB = new System.Windows.Forms.Button();
            this.AutoUpdater_CB = new System.Windows.Forms.CheckBox();
            this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.PBottomPanel.SuspendLayout();
            this.PMainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // BTWarcraftLaunch
            // 
            this.BTWarcraftLaunch.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BTWarcraftLaunch.Location = new System.Drawing.Point(17, 25);
            this.BTWarcraftLaunch.Name = "BTWarcraftLaunch";
            this.BTWarcraftLaunch.Size = new System.Drawing.Size(125, 64);
            this.BTWarcraftLaunch.TabIndex = 0;
            this.BTWarcraftLaunch.Tag = "WARCRAFT_LAUNCH";
            this.BTWarcraftLaunch.Text = "Launch\r\nWarcraft";
            this.BTWarcraftLaunch.UseVisualStyleBackColor = true;
            this.BTWarcraftLaunch.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // BTWELaunch
            // 
            this.BTWELaunch.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BTWELaunch.Location = new System.Drawing.Point(207, 25);
            this.BTWELaunch.Name = "BTWELaunch";
            this.BTWELaunch.Size = new System.Drawing.Size(125, 64);
            this.BTWELaunch.TabIndex = 1;
            this.BTWELaunch.Tag = "WORLD_EDITOR_LAUNCH";
            this.BTWELaunch.Text = "Launch\r\nWorld Editor";
            this.BTWELaunch.UseVisualStyleBackColor = true;
            this.BTWELaunch.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // BTWESettings
            // 
            this.BTWESettings.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BTWESettings.Image = global::Launcher.Properties.Resources.SettingsIcon32x32;
            this.BTWESettings.Location = new System.Drawing.Point(327, 25);
            this.BTWESettings.Name = "BTWESettings";
            this.BTWESettings.Size = new System.Drawing.Size(40, 64);
            this.BTWESettings.TabIndex = 3;
            this.BTWESettings.Tag = "WORLD_EDITOR";
            this.BTWESettings.UseVisualStyleBackColor = true;
            this.BTWESettings.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // BTWarcraftSettings
            // 
            this.BTWarcraftSettings.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BTWarcraftSettings.Image = global::Launcher.Properties.Resources.SettingsIcon32x32;
            this.BTWarcraftSettings.Location = new System.Drawing.Point(137, 25);
            this.BTWarcraftSettings.Name = "BTWarcraftSettings";
            this.BTWarcraftSettings.Size = new System.Drawing.Size(40, 64);
            this.BTWarcraftSettings.TabIndex = 2;
            this.BTWarcraftSettings.Tag = "WARCRAFT";
            this.BTWarcraftSettings.UseVisualStyleBackColor = true;
            this.BTWarcraftSettings.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // PBottomPanel
            // 
            this.PBottomPanel.BackColor = System.Drawing.SystemColors.Control;
            this.PBottomPanel.Controls.Add(this.LVersion);
            this.PBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PBottomPanel.Location = new System.Drawing.Point(0, 178);
            this.PBottomPanel.Name = "PBottomPanel";
            this.PBottomPanel.Size = new System.Drawing.Size(384, 33);
            this.PBottomPanel.TabIndex = 5;
            // 
            // LVersion
            // 
            this.LVersion.BackColor = System.Drawing.Color.Transparent;
            this.LVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LVersion.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LVersion.Location = new System.Drawing.Point(0, 0);
            this.LVersion.Name = "LVersion";
            this.LVersion.Size = new System.Drawing.Size(384, 33);
            this.LVersion.TabIndex = 0;
            this.LVersion.Text = "Version: ";
            this.LVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PMainMenu
            // 
            this.PMainMenu.BackColor = System.Drawing.SystemColors.Control;
            this.PMainMenu.Controls.Add(this.HideToTray_CB);
            this.PMainMenu.Controls.Add(this.CheckForUpdatesB);
            this.PMainMenu.Controls.Add(this.AutoUpdater_CB);
            this.PMainMenu.Controls.Add(this.BTWELaunch);
            this.PMainMenu.Controls.Add(this.BTWESettings);
            this.PMainMenu.Controls.Add(this.BTWarcraftLaunch);
            this.PMainMenu.Controls.Add(this.BTWarcraftSettings);
            this.PMainMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PMainMenu.Location = new System.Drawing.Point(0, 0);
            this.PMainMenu.Name = "PMainMenu";
            this.PMainMenu.Size = new System.Drawing.Size(384, 178);
            this.PMainMenu.TabIndex = 6;
            // 
            // HideToTray_CB
            // 
            this.HideToTray_CB.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideToTray_CB.Location = new System.Drawing.Point(110, 135);
            this.HideToTray_CB.Name = "HideToTray_CB";
            this.HideToTray_CB.Size = new System.Drawing.Size(160, 35);
            this.HideToTray_CB.TabIndex = 10;
            this.HideToTray_CB.Tag = "IsHideToTray";
            this.HideToTray_CB.Text = "Hide to Tray";
            this.HideToTray_CB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.HideToTray_CB.UseVisualStyleBackColor = true;
            this.HideToTray_CB.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // CheckForUpdatesB
            // 
            this.CheckForUpdatesB.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CheckForUpdatesB.Location = new System.Drawing.Point(17, 95);
            this.CheckForUpdatesB.Name = "CheckForUpdatesB";
            this.CheckForUpdatesB.Size = new System.Drawing.Size(160, 35);
            this.CheckForUpdatesB.TabIndex = 9;
            this.CheckForUpdatesB.Tag = "CHECK_UPDATES";
            this.CheckForUpdatesB.Text = "Check for Updates";
            this.CheckForUpdatesB.UseVisualStyleBackColor = true;
            this.CheckForUpdatesB.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // AutoUpdater_CB
            // 
            this.AutoUpdater_CB.Appearance = System.Windows.Forms.Appearance.Button;
            this.AutoUpdater_CB.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AutoUpdater_CB.Location = new System.Drawing.Point(207, 95);
            this.AutoUpdater_CB.Name = "AutoUpdater_CB";
            this.AutoUpdater_CB.Size = new System.Drawing.Size(160, 35);
            this.AutoUpdater_CB.TabIndex = 8;
            this.AutoUpdater_CB.Tag = "CheckForUpdates";
            this.AutoUpdater_CB.Text = "Auto Updater";
            this.AutoUpdater_CB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AutoUpdater_CB.UseVisualStyleBackColor = true;
            this.AutoUpdater_CB.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // trayIcon
            // 
            this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("trayIcon.Icon")));
            this.trayIcon.Text = "UjAPI";
            this.trayIcon.Visible = false;
            this.trayIcon.Click += new System.EventHandler(this.trayIcon_Click);
            this.trayIcon.DoubleClick += new System.EventHandler(this.trayIcon_DoubleClick);
            // 
            // MainMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 211);
            this.Controls.Add(this.PMainMenu);
            this.Controls.Add(this.PBottomPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainMenu";
            this.Text = "UjAPI Launcher";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainMenu_FormClosing);
            this.Load += new System.EventHandler(this.MainMenu_Load);
            this.Resize += new System.EventHandler(this.MainMenu_Resize);
            this.PBottomPanel.ResumeLayout(false);
            this.PMainMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Button BTWarcraftLaunch;
        private System.Windows.Forms.Button BTWELaunch;
        private System.Windows.Forms.Button BTWarcraftSettings;
        private System.Windows.Forms.Button BTWESettings;
        private System.Windows.Forms.Panel PBottomPanel;
        private System.Windows.Forms.Label LVersion;
        private System.Windows.Forms.Panel PMainMenu;
        private System.Windows.Forms.CheckBox AutoUpdater_CB;
        private System.Windows.Forms.Button CheckForUpdatesB;
        private System.Windows.Forms.NotifyIcon trayIcon;
        private System.Windows.Forms.CheckBox HideToTray_CB;
    }
}
