using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Messages;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using AlveTo.Gui.ViewModels.Lists;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Editable copy of the general settings; values are read from the model once here and only
    /// written back through BuildConfiguration.
    /// </summary>
    internal class GeneralConfigurationViewModel
        : DeepPropertyChangedNotifier, IConfigurationHolder
    {

        [Reactive]
        public ushort ConnectorPort { get; set; }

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
        public ushort SocksPort { get; set; }

        [Reactive]
        public bool HttpViaSocks { get; set; }

        [Reactive]
        public bool IsProtocolRegistered { get; set; }

        [Reactive]
        public ApplicationThemeTextWrapper SelectedTheme { get; set; }

        [Reactive]
        public ApplicationLanguageTextWrapper SelectedLanguage { get; set; }

        [Reactive]
        public bool EnableSaveLogs { get; set; }

        [Reactive]
        public string LogPath { get; set; }

        [Reactive]
        public uint LogMaxDays { get; set; }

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
            HttpViaSocks = generalConfigurationModel.HttpViaSocks;
            EnableSaveLogs = generalConfigurationModel.EnableSaveLogs;
            // A null stored path means "use the logger's default", so the default is shown in the
            // editor; BuildConfiguration maps it back to null.
            LogPath = generalConfigurationModel.LogPath ?? App.Current.LoggerService.DefaultLogPath;
            LogMaxDays = generalConfigurationModel.LogMaxDays;
            SelectedTheme = ApplicationThemeList.GetTheme(generalConfigurationModel.ApplicationTheme);
            SelectedLanguage = ApplicationLanguageList.GetLanguage(generalConfigurationModel.ApplicationLanguage);

            SwitchProtocolRegisterCommand = new (this);
            SelectLogPathCommand = new ActionDelegateCommand(SelectLogPathAction);
            OpenUpdaterCommand = new OpenUpdaterCommand();

            // Registration state is read from the system rather than the saved settings, so it
            // reflects what is actually registered.
            IsProtocolRegistered = RegisterProtocolService.IsRegisteredProtocol();

            // Only a successful registration change triggers a re-read; a failed attempt leaves
            // the displayed state untouched.
            App.Current?.ApplicationMessenger?.Register<RegisterStateMessage>(this, (recipient, message) =>
            {
                if (message.Result)
                    IsProtocolRegistered = RegisterProtocolService.IsRegisteredProtocol();
            });
        }

        private void SelectLogPathAction()
        {
            using System.Windows.Forms.FolderBrowserDialog fbd = new();
            // Opening the dialog at the current path lets the user start from the existing folder;
            // cancelling keeps LogPath unchanged.
            fbd.SelectedPath = LogPath;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LogPath = fbd.SelectedPath;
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
                ConnectorPort = ConnectorPort,
                ElevationRun = ElevationRun,
                AllowHttpMapDownloaderFeature = AllowHttpMapDownloaderFeature,
                AllowGProxyFeature = AllowGProxyFeature,
                SocksEnabled = SocksEnabled,
                SocksHost = SocksHost,
                SocksPort = SocksPort,
                HttpViaSocks = HttpViaSocks,
                LogPath = LogPath == App.Current.LoggerService.DefaultLogPath ? null : LogPath,
                LogMaxDays = LogMaxDays,
                EnableSaveLogs = EnableSaveLogs,
                ApplicationTheme = SelectedTheme.Value,
                ApplicationLanguage = SelectedLanguage.Value
            };
        }
    }
}
