using System;
using System.Windows.Input;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Messaging;
using ReactiveUI.Fody.Helpers;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Properties;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using AlveTo.Gui.ViewModels.Lists;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Copies the general settings model into editable properties and builds a new model from them
    /// on save. UInt16 ports limit values to 0–65535.
    /// </summary>
    internal class GeneralConfigurationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder
    {
        [Reactive]
        public UInt16 ConnectorPort { get; set; }

        [Reactive]
        public bool ElevationRun { get; set; }

        [Reactive]
        public bool AllowHttpMapDownloaderFeature { get; set; }

        [Reactive]
        public bool AllowGProxyFeature { get; set; }

        [Reactive]
        public bool SocksEnabled { get; set; }

        [Reactive]
        public string SocksHost { get; set; }

        [Reactive]
        public UInt16 SocksPort { get; set; }

        [Reactive]
        public string SocksUsername { get; set; }

        [Reactive]
        public string SocksPassword { get; set; }

        [Reactive]
        public bool HttpViaSocks { get; set; }

        [Reactive]
        public bool BotConnectViaSocks { get; set; }

        [Reactive]
        public bool IsProtocolRegistered { get; set; }

        [Reactive]
        public ApplicationThemeTextWrapper SelectedTheme { get; set; }

        [Reactive]
        public ApplicationLanguageTextWrapper SelectedLanguage { get; set; }

        [Reactive]
        public bool AlwaysBroadcastAllGames { get; set; }

        [Reactive]
        public bool MaximizeGameWindowAfterStart { get; set; }

        [Reactive]
        public bool EnableSaveLogs { get; set; }

        [Reactive]
        public string LogPath { get; set; }

        [Reactive]
        public UInt32 LogMaxDays { get; set; }

        public ICommand SelectLogPathCommand { get; }

        public ICommand OpenUpdaterCommand { get; }

        public SwitchProtocolRegisterCommand SwitchProtocolRegisterCommand { get; }

        public GeneralConfigurationViewModel(GeneralConfigurationModel generalConfigurationModel)
        {
            ConnectorPort = generalConfigurationModel.ConnectorPort;
            ElevationRun = generalConfigurationModel.ElevationRun;
            AllowHttpMapDownloaderFeature = generalConfigurationModel.AllowHttpMapDownloaderFeature;
            AllowGProxyFeature = generalConfigurationModel.AllowGProxyFeature;

            SocksEnabled = generalConfigurationModel.SocksEnabled;
            SocksHost = generalConfigurationModel.SocksHost;
            SocksPort = generalConfigurationModel.SocksPort;
            SocksUsername = generalConfigurationModel.SocksUsername;
            SocksPassword = generalConfigurationModel.SocksPassword;
            HttpViaSocks = generalConfigurationModel.HttpViaSocks;
            BotConnectViaSocks = generalConfigurationModel.BotConnectViaSocks;

            AlwaysBroadcastAllGames = generalConfigurationModel.AlwaysBroadcastAllGames;
            MaximizeGameWindowAfterStart = generalConfigurationModel.MaximizeGameWindowAfterStart;
            EnableSaveLogs = generalConfigurationModel.EnableSaveLogs;

            // A null stored path shows the logger's default, so the folder dialog and the binding
            // always get a path.
            LogPath = generalConfigurationModel.LogPath ?? App.Current.LoggerService.DefaultLogPath;
            LogMaxDays = generalConfigurationModel.LogMaxDays;

            this.SelectedTheme = ApplicationThemeList.GetTheme(generalConfigurationModel.ApplicationTheme);
            this.SelectedLanguage = ApplicationLanguageList.GetLanguage(generalConfigurationModel.ApplicationLanguage);

            this.SwitchProtocolRegisterCommand = new SwitchProtocolRegisterCommand(this);
            this.SelectLogPathCommand = new ActionDelegateCommand(SelectLogPathAction);
            this.OpenUpdaterCommand = new OpenUpdaterCommand();

            // Registration state is read from the system here, not from the settings model.
            this.IsProtocolRegistered = RegisterProtocolService.IsRegisteredProtocol();

            // With no running App, no update for registration changes is wired up.
            if (App.Current?.ApplicationMessenger != null)
            {
                App.Current?.ApplicationMessenger.Register<RegisterStateMessage>(this, (recipient, message) =>
                {
                    // After a failed registration attempt, the flag keeps its previous value.
                    if (message.Result)
                    {
                        IsProtocolRegistered = RegisterProtocolService.IsRegisteredProtocol();
                    }
                });
            }
        }

        /// <summary>
        /// The dialog opens at the current log folder. Cancel leaves LogPath as it was.
        /// </summary>
        private void SelectLogPathAction()
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = this.LogPath;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.LogPath = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Builds a fresh model from the current edits; theme and language must be selected, since
        /// their Value is read without a null check.
        /// </summary>
        public object BuildConfiguration()
        {
            return new GeneralConfigurationModel
            {
                ConnectorPort = this.ConnectorPort,
                ElevationRun = this.ElevationRun,

                AllowHttpMapDownloaderFeature = this.AllowHttpMapDownloaderFeature,
                AllowGProxyFeature = this.AllowGProxyFeature,

                SocksEnabled = this.SocksEnabled,
                SocksHost = this.SocksHost,
                SocksPort = this.SocksPort,
                SocksUsername = this.SocksUsername,
                SocksPassword = this.SocksPassword,
                HttpViaSocks = this.HttpViaSocks,
                BotConnectViaSocks = this.BotConnectViaSocks,

                LogPath = this.LogPath == App.Current.LoggerService.DefaultLogPath ? null : this.LogPath,
                LogMaxDays = this.LogMaxDays,
                EnableSaveLogs = this.EnableSaveLogs,

                ApplicationTheme = this.SelectedTheme.Value,
                ApplicationLanguage = this.SelectedLanguage.Value,

                AlwaysBroadcastAllGames = this.AlwaysBroadcastAllGames,
                MaximizeGameWindowAfterStart = this.MaximizeGameWindowAfterStart
            };
        }
    }
}
