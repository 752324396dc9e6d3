namespace AlveTo.Gui.Properties.Langs
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using HandyControl.Tools;

    /// <summary>
    /// Interaction logic for LangProvider.
    /// </summary>
    public class LangProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the EnglishName of the last culture applied through the Culture setter. It starts
        /// null, so the first non-null assignment always goes through. It is updated only after
        /// Lang.Culture has been set, so if that assignment throws, the cache keeps the old name
        /// and a retry is not skipped.
        /// </summary>
        private static string CultureInfoStr;

        /// <summary>
        /// The provider is looked up in application resources under "ApplicationLangs" on every
        /// access, not stored in a field. That resource must be a LangProvider instance. The
        /// Culture setter and SetLang both depend on it being present when they run.
        /// </summary>
        internal static LangProvider Instance => ResourceHelper.GetResource<LangProvider>("ApplicationLangs");

        /// <summary>
        /// Current culture info.
        /// </summary>
        public static CultureInfo Culture
        {
            // This reads Lang.Culture directly, so a value assigned to Lang.Culture elsewhere
            // shows up here even though the refresh and the cache in the setter were bypassed.
            get => Lang.Culture;
            set
            {
                // A null culture is ignored. This setter cannot clear the culture back to null.
                if (value == null)
                {
                    return;
                }

                // The guard compares the culture's EnglishName, not the CultureInfo instance, so
                // assigning a new CultureInfo object for the culture already applied refreshes
                // nothing. For example, en-US gives "English (United States)" and ru-RU gives
                // "Russian (Russia)". The static Equals also handles the cache still being null.
                if (Equals(CultureInfoStr, value.EnglishName))
                {
                    return;
                }

                // The order matters. Lang.Culture must change before UpdateLangs raises the
                // notifications, because every text property reads Lang when the binding
                // re-queries it. Notifying first would re-read the old language.
                Lang.Culture = value;
                CultureInfoStr = value.EnglishName;
                // If the Instance lookup fails here, the cache already holds the new name. Setting
                // the same culture again then returns early, and the bound texts stay in the
                // previous language.
                Instance.UpdateLangs();
            }
        }

        /// <summary>
        /// Get language value by key from current culture.
        /// </summary>
        /// <param name="key">Resource key name.</param>
        /// <returns>Language value.</returns>
        public static string GetLang(string key)
        {
            // The culture is passed explicitly so the lookup follows the Culture property rather
            // than the thread. When Culture is null, ResourceManager falls back to the current UI
            // culture. An unknown key returns null, and a null key throws. The result is a
            // one-time copy: unlike bound texts, it does not change when the language changes
            // later.
            return Lang.ResourceManager.GetString(key, Culture);
        }

        /// <summary>
        /// Set binding for lang property.
        /// </summary>
        /// <param name="dependencyObject">Dependency object.</param>
        /// <param name="dependencyProperty">Dependency property.</param>
        /// <param name="key">Lang key.</param>
        public static void SetLang(
            DependencyObject dependencyObject,
            DependencyProperty dependencyProperty,
            string key)
        {
            // The binding path is the key, so the key must be the name of a public property of
            // this class. A resource key without a property here binds to nothing. Source is taken
            // from Instance when the binding is created, so it must be the same object that later
            // raises PropertyChanged. OneWay fits because every text property is get-only.
            BindingOperations.SetBinding(
                dependencyObject,
                dependencyProperty,
                new Binding(key)
                {
                    Source = Instance,
                    Mode = BindingMode.OneWay,
                });
        }

        /// <summary>
        /// Only names raised here make bound controls re-read after a culture change. A text
        /// property added below but not listed here still shows its old text until its binding is
        /// rebuilt. A name listed here without a matching property raises an event that no binding
        /// uses.
        /// </summary>
        private void UpdateLangs()
        {
            this.OnPropertyChanged(nameof(this.AboutWindowConnectorVersion));
            this.OnPropertyChanged(nameof(this.AboutWindowGameLauncherVersion));
            this.OnPropertyChanged(nameof(this.AboutWindowGuiVersion));
            this.OnPropertyChanged(nameof(this.AboutWindowNotFound));
            this.OnPropertyChanged(nameof(this.AboutWindowTitle));
            this.OnPropertyChanged(nameof(this.AboutWindowUjApiVersion));
            this.OnPropertyChanged(nameof(this.Add));
            this.OnPropertyChanged(nameof(this.AddGameByUrlExceptionCaption));
            this.OnPropertyChanged(nameof(this.AddGameByUrlExceptionTitle));
            this.OnPropertyChanged(nameof(this.ApplicationUnhandledExceptionCaption));
            this.OnPropertyChanged(nameof(this.ApplicationUnhandledExceptionTitle));
            this.OnPropertyChanged(nameof(this.Apply));
            this.OnPropertyChanged(nameof(this.Browse));
            this.OnPropertyChanged(nameof(this.Cancel));
            this.OnPropertyChanged(nameof(this.ConditionVariableSourceDescription));
            this.OnPropertyChanged(nameof(this.ConditionVariableSourceSetupVariableName));
            this.OnPropertyChanged(nameof(this.ConditionVariableSourceVariableDuplicateError));
            this.OnPropertyChanged(nameof(this.ConditionVariableSourceVariableNameError));
            this.OnPropertyChanged(nameof(this.Create));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetOpenDebugger));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetPreview));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupActions));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupConditions));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupCreateCondition));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupCreateConditionSource));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupCreateWebSource));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupDefaultValue));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupDescription));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupDownloadCounter));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupEnablePreset));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupHandicap));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupMainSettings));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupNickname));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupOperator));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupPrefix));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupPresetName));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupRace));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupServerPriority));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupTeam));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupType));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupValue));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupVariable));
            this.OnPropertyChanged(nameof(this.CustomSlotPresetSetupVariableSources));
            this.OnPropertyChanged(nameof(this.CustomSlotsConfigurationNewPreset));
            this.OnPropertyChanged(nameof(this.CustomSlotsConfigurationRemovePreset));
            this.OnPropertyChanged(nameof(this.Delete));
            this.OnPropertyChanged(nameof(this.Download));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupActions));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupCreateCondition));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupOperator));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupResult));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupSetupDefaultValue));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupValue));
            this.OnPropertyChanged(nameof(this.EnumConditionSetupVariable));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationDataEntryError));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationDefaultVersion));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationDeveloperMode));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationMapLimitBypass));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationOpenGL));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationRunConfiguration));
            this.OnPropertyChanged(nameof(this.GameLauncherConfigurationWindowMode));
            this.OnPropertyChanged(nameof(this.GameListActions));
            this.OnPropertyChanged(nameof(this.GameListGameName));
            this.OnPropertyChanged(nameof(this.GameListPatch));
            this.OnPropertyChanged(nameof(this.GameUrlModalWindowLabel));
            this.OnPropertyChanged(nameof(this.GameUrlModalWindowTitle));
            this.OnPropertyChanged(nameof(this.GameVersionConfigurationCustomVersionInfo));
            this.OnPropertyChanged(nameof(this.GameVersionConfigurationElevationWarning));
            this.OnPropertyChanged(nameof(this.GameVersionConfigurationExecutablePath));
            this.OnPropertyChanged(nameof(this.GameVersionConfigurationIncorrectPathError));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationAdditionalSettings));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationConnectorPort));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationDaysLogSaveDuration));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationElevationRun));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationEnableGProxy));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationEnableHttpMapDownloader));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationEnableLogsRecord));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationEnableSocks));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationHttpViaSocks));
            // The language selector's own label is in this list, so it switches along with the
            // rest of the window when a new culture is chosen.
            this.OnPropertyChanged(nameof(this.GeneralConfigurationLanguage));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationLogsPath));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationMainSettings));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationOpenUpdater));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationRegisterProtocolHandler));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationSiteLinkWarning));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationSocksHost));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationSocksPort));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationTheme));
            this.OnPropertyChanged(nameof(this.GeneralConfigurationUnregisterProtocolHandler));
            this.OnPropertyChanged(nameof(this.LangComment));
            // The language names are themselves localized texts and are refreshed here, so a list
            // of languages shows each name in the current language after a switch.
            this.OnPropertyChanged(nameof(this.LanguageEnglish));
            this.OnPropertyChanged(nameof(this.LanguageRussian));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandCustomVersionStart));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandElevationRequired));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandGameAlreadyStarted));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandGameEventExists));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandGameVersionMismatch));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandRunErrorTitle));
            this.OnPropertyChanged(nameof(this.LaunchGameCommandUnexpectedException));
            this.OnPropertyChanged(nameof(this.LaunchGameLaunchWarcraft));
            this.OnPropertyChanged(nameof(this.LogWindowTite));
            this.OnPropertyChanged(nameof(this.MainWindowTitle));
            this.OnPropertyChanged(nameof(this.MainWindowUpdaterCheckErrorNotification));
            this.OnPropertyChanged(nameof(this.MainWindowUpdaterDeprecatedNotification));
            // The short shared captions such as Ok, Cancel, Add and Delete are single properties
            // used across many views. Renaming one means changing every binding path that uses it.
            this.OnPropertyChanged(nameof(this.Ok));
            this.OnPropertyChanged(nameof(this.SettingsWindowGame));
            this.OnPropertyChanged(nameof(this.SettingsWindowGeneral));
            this.OnPropertyChanged(nameof(this.SettingsWindowReloadConnector));
            this.OnPropertyChanged(nameof(this.SettingsWindowSlots));
            this.OnPropertyChanged(nameof(this.SettingsWindowTitle));
            this.OnPropertyChanged(nameof(this.ThemeDark));
            this.OnPropertyChanged(nameof(this.ThemeLight));
            this.OnPropertyChanged(nameof(this.UpdaterWindowDeleteModule));
            this.OnPropertyChanged(nameof(this.UpdaterWindowDownloadModule));
            this.OnPropertyChanged(nameof(this.UpdaterWindowInstallUpdate));
            this.OnPropertyChanged(nameof(this.UpdaterWindowTitle));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorAdditionalSettings));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorMainSettings));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorSourceError));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorSourceErrorNotify));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorSourceErrorNotifyTitle));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorSourceUrl));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorVariablePrefix));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorWindowConditionTitle));
            this.OnPropertyChanged(nameof(this.VariableSourceEditorWindowTitle));
            // This is the last name in the list. The list mirrors the properties below one for
            // one, in the same alphabetical order, which makes a missing entry easy to spot.
            this.OnPropertyChanged(nameof(this.VariableSourceEditorWindowWebTitle));
        }

        /// <summary>
        /// Each text property reads Lang at the moment it is read, with no caching. After
        /// Lang.Culture changes, the next read already returns the new language. The
        /// PropertyChanged events only tell bindings to do that read.
        /// </summary>
        public string AboutWindowConnectorVersion => Lang.AboutWindowConnectorVersion;

        public string AboutWindowGameLauncherVersion => Lang.AboutWindowGameLauncherVersion;

        public string AboutWindowGuiVersion => Lang.AboutWindowGuiVersion;

        public string AboutWindowNotFound => Lang.AboutWindowNotFound;

        public string AboutWindowTitle => Lang.AboutWindowTitle;

        public string AboutWindowUjApiVersion => Lang.AboutWindowUjApiVersion;

        public string Add => Lang.Add;

        public string AddGameByUrlExceptionCaption => Lang.AddGameByUrlExceptionCaption;

        public string AddGameByUrlExceptionTitle => Lang.AddGameByUrlExceptionTitle;

        public string ApplicationUnhandledExceptionCaption => Lang.ApplicationUnhandledExceptionCaption;

        public string ApplicationUnhandledExceptionTitle => Lang.ApplicationUnhandledExceptionTitle;

        public string Apply => Lang.Apply;

        public string Browse => Lang.Browse;

        public string Cancel => Lang.Cancel;

        public string ConditionVariableSourceDescription => Lang.ConditionVariableSourceDescription;

        public string ConditionVariableSourceSetupVariableName => Lang.ConditionVariableSourceSetupVariableName;

        public string ConditionVariableSourceVariableDuplicateError => Lang.ConditionVariableSourceVariableDuplicateError;

        public string ConditionVariableSourceVariableNameError => Lang.ConditionVariableSourceVariableNameError;

        public string Create => Lang.Create;

        public string CustomSlotPresetOpenDebugger => Lang.CustomSlotPresetOpenDebugger;

        public string CustomSlotPresetPreview => Lang.CustomSlotPresetPreview;

        public string CustomSlotPresetSetupActions => Lang.CustomSlotPresetSetupActions;

        public string CustomSlotPresetSetupConditions => Lang.CustomSlotPresetSetupConditions;

        public string CustomSlotPresetSetupCreateCondition => Lang.CustomSlotPresetSetupCreateCondition;

        public string CustomSlotPresetSetupCreateConditionSource => Lang.CustomSlotPresetSetupCreateConditionSource;

        public string CustomSlotPresetSetupCreateWebSource => Lang.CustomSlotPresetSetupCreateWebSource;

        public string CustomSlotPresetSetupDefaultValue => Lang.CustomSlotPresetSetupDefaultValue;

        public string CustomSlotPresetSetupDescription => Lang.CustomSlotPresetSetupDescription;

        public string CustomSlotPresetSetupDownloadCounter => Lang.CustomSlotPresetSetupDownloadCounter;

        public string CustomSlotPresetSetupEnablePreset => Lang.CustomSlotPresetSetupEnablePreset;

        public string CustomSlotPresetSetupHandicap => Lang.CustomSlotPresetSetupHandicap;

        public string CustomSlotPresetSetupMainSettings => Lang.CustomSlotPresetSetupMainSettings;

        public string CustomSlotPresetSetupNickname => Lang.CustomSlotPresetSetupNickname;

        public string CustomSlotPresetSetupOperator => Lang.CustomSlotPresetSetupOperator;

        public string CustomSlotPresetSetupPrefix => Lang.CustomSlotPresetSetupPrefix;

        public string CustomSlotPresetSetupPresetName => Lang.CustomSlotPresetSetupPresetName;

        public string CustomSlotPresetSetupRace => Lang.CustomSlotPresetSetupRace;

        public string CustomSlotPresetSetupServerPriority => Lang.CustomSlotPresetSetupServerPriority;

        public string CustomSlotPresetSetupTeam => Lang.CustomSlotPresetSetupTeam;

        public string CustomSlotPresetSetupType => Lang.CustomSlotPresetSetupType;

        public string CustomSlotPresetSetupValue => Lang.CustomSlotPresetSetupValue;

        public string CustomSlotPresetSetupVariable => Lang.CustomSlotPresetSetupVariable;

        public string CustomSlotPresetSetupVariableSources => Lang.CustomSlotPresetSetupVariableSources;

        public string CustomSlotsConfigurationNewPreset => Lang.CustomSlotsConfigurationNewPreset;

        public string CustomSlotsConfigurationRemovePreset => Lang.CustomSlotsConfigurationRemovePreset;

        public string Delete => Lang.Delete;

        public string Download => Lang.Download;

        public string EnumConditionSetupActions => Lang.EnumConditionSetupActions;

        public string EnumConditionSetupCreateCondition => Lang.EnumConditionSetupCreateCondition;

        public string EnumConditionSetupOperator => Lang.EnumConditionSetupOperator;

        public string EnumConditionSetupResult => Lang.EnumConditionSetupResult;

        public string EnumConditionSetupSetupDefaultValue => Lang.EnumConditionSetupSetupDefaultValue;

        public string EnumConditionSetupValue => Lang.EnumConditionSetupValue;

        public string EnumConditionSetupVariable => Lang.EnumConditionSetupVariable;

        public string GameLauncherConfigurationDataEntryError => Lang.GameLauncherConfigurationDataEntryError;

        public string GameLauncherConfigurationDefaultVersion => Lang.GameLauncherConfigurationDefaultVersion;

        public string GameLauncherConfigurationDeveloperMode => Lang.GameLauncherConfigurationDeveloperMode;

        public string GameLauncherConfigurationMapLimitBypass => Lang.GameLauncherConfigurationMapLimitBypass;

        public string GameLauncherConfigurationOpenGL => Lang.GameLauncherConfigurationOpenGL;

        public string GameLauncherConfigurationRunConfiguration => Lang.GameLauncherConfigurationRunConfiguration;

        public string GameLauncherConfigurationWindowMode => Lang.GameLauncherConfigurationWindowMode;

        public string GameListActions => Lang.GameListActions;

        public string GameListGameName => Lang.GameListGameName;

        public string GameListPatch => Lang.GameListPatch;

        public string GameUrlModalWindowLabel => Lang.GameUrlModalWindowLabel;

        public string GameUrlModalWindowTitle => Lang.GameUrlModalWindowTitle;

        public string GameVersionConfigurationCustomVersionInfo => Lang.GameVersionConfigurationCustomVersionInfo;

        public string GameVersionConfigurationElevationWarning => Lang.GameVersionConfigurationElevationWarning;

        public string GameVersionConfigurationExecutablePath => Lang.GameVersionConfigurationExecutablePath;

        public string GameVersionConfigurationIncorrectPathError => Lang.GameVersionConfigurationIncorrectPathError;

        public string GeneralConfigurationAdditionalSettings => Lang.GeneralConfigurationAdditionalSettings;

        public string GeneralConfigurationConnectorPort => Lang.GeneralConfigurationConnectorPort;

        public string GeneralConfigurationDaysLogSaveDuration => Lang.GeneralConfigurationDaysLogSaveDuration;

        public string GeneralConfigurationElevationRun => Lang.GeneralConfigurationElevationRun;

        public string GeneralConfigurationEnableGProxy => Lang.GeneralConfigurationEnableGProxy;

        public string GeneralConfigurationEnableHttpMapDownloader => Lang.GeneralConfigurationEnableHttpMapDownloader;

        public string GeneralConfigurationEnableLogsRecord => Lang.GeneralConfigurationEnableLogsRecord;

        public string GeneralConfigurationEnableSocks => Lang.GeneralConfigurationEnableSocks;

        public string GeneralConfigurationHttpViaSocks => Lang.GeneralConfigurationHttpViaSocks;

        public string GeneralConfigurationLanguage => Lang.GeneralConfigurationLanguage;

        public string GeneralConfigurationLogsPath => Lang.GeneralConfigurationLogsPath;

        public string GeneralConfigurationMainSettings => Lang.GeneralConfigurationMainSettings;

        public string GeneralConfigurationOpenUpdater => Lang.GeneralConfigurationOpenUpdater;

        public string GeneralConfigurationRegisterProtocolHandler => Lang.GeneralConfigurationRegisterProtocolHandler;

        public string GeneralConfigurationSiteLinkWarning => Lang.GeneralConfigurationSiteLinkWarning;

        public string GeneralConfigurationSocksHost => Lang.GeneralConfigurationSocksHost;

        public string GeneralConfigurationSocksPort => Lang.GeneralConfigurationSocksPort;

        public string GeneralConfigurationTheme => Lang.GeneralConfigurationTheme;

        public string GeneralConfigurationUnregisterProtocolHandler => Lang.GeneralConfigurationUnregisterProtocolHandler;

        /// <summary>
        /// This property is exposed and refreshed like every other text, so it can be bound by name
        /// like the rest.
        /// </summary>
        public string LangComment => Lang.LangComment;

        public string LanguageEnglish => Lang.LanguageEnglish;

        public string LanguageRussian => Lang.LanguageRussian;

        public string LaunchGameCommandCustomVersionStart => Lang.LaunchGameCommandCustomVersionStart;

        public string LaunchGameCommandElevationRequired => Lang.LaunchGameCommandElevationRequired;

        public string LaunchGameCommandGameAlreadyStarted => Lang.LaunchGameCommandGameAlreadyStarted;

        public string LaunchGameCommandGameEventExists => Lang.LaunchGameCommandGameEventExists;

        public string LaunchGameCommandGameVersionMismatch => Lang.LaunchGameCommandGameVersionMismatch;

        public string LaunchGameCommandRunErrorTitle => Lang.LaunchGameCommandRunErrorTitle;

        public string LaunchGameCommandUnexpectedException => Lang.LaunchGameCommandUnexpectedException;

        public string LaunchGameLaunchWarcraft => Lang.LaunchGameLaunchWarcraft;

        /// <summary>
        /// XAML paths and SetLang keys must use this property name exactly as spelled, and
        /// UpdateLangs must raise it under the same name.
        /// </summary>
        public string LogWindowTite => Lang.LogWindowTite;

        public string MainWindowTitle => Lang.MainWindowTitle;

        public string MainWindowUpdaterCheckErrorNotification => Lang.MainWindowUpdaterCheckErrorNotification;

        public string MainWindowUpdaterDeprecatedNotification => Lang.MainWindowUpdaterDeprecatedNotification;

        public string Ok => Lang.Ok;

        public string SettingsWindowGame => Lang.SettingsWindowGame;

        public string SettingsWindowGeneral => Lang.SettingsWindowGeneral;

        public string SettingsWindowReloadConnector => Lang.SettingsWindowReloadConnector;

        public string SettingsWindowSlots => Lang.SettingsWindowSlots;

        public string SettingsWindowTitle => Lang.SettingsWindowTitle;

        public string ThemeDark => Lang.ThemeDark;

        public string ThemeLight => Lang.ThemeLight;

        public string UpdaterWindowDeleteModule => Lang.UpdaterWindowDeleteModule;

        public string UpdaterWindowDownloadModule => Lang.UpdaterWindowDownloadModule;

        public string UpdaterWindowInstallUpdate => Lang.UpdaterWindowInstallUpdate;

        public string UpdaterWindowTitle => Lang.UpdaterWindowTitle;

        public string VariableSourceEditorAdditionalSettings => Lang.VariableSourceEditorAdditionalSettings;

        public string VariableSourceEditorMainSettings => Lang.VariableSourceEditorMainSettings;

        public string VariableSourceEditorSourceError => Lang.VariableSourceEditorSourceError;

        public string VariableSourceEditorSourceErrorNotify => Lang.VariableSourceEditorSourceErrorNotify;

        public string VariableSourceEditorSourceErrorNotifyTitle => Lang.VariableSourceEditorSourceErrorNotifyTitle;

        public string VariableSourceEditorSourceUrl => Lang.VariableSourceEditorSourceUrl;

        public string VariableSourceEditorVariablePrefix => Lang.VariableSourceEditorVariablePrefix;

        public string VariableSourceEditorWindowConditionTitle => Lang.VariableSourceEditorWindowConditionTitle;

        public string VariableSourceEditorWindowTitle => Lang.VariableSourceEditorWindowTitle;

        public string VariableSourceEditorWindowWebTitle => Lang.VariableSourceEditorWindowWebTitle;

        /// <summary>
        /// Raised when a language property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising with no subscribers is a no-op because of the null-conditional call. The
            // event is raised on whichever thread ran the Culture setter.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
