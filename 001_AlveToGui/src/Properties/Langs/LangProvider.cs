/*
 * Exposes localized UI strings as instance properties of one provider object, so that WPF bindings
 * can show them and refresh when the language changes. The provider is fetched from application
 * resources under the key ApplicationLangs. The static Culture setter, GetLang and SetLang all
 * work through that object or through Lang. Setting Culture stores the new culture on Lang,
 * records its English name, then raises PropertyChanged once per string name. This makes bindings
 * whose source is the provider re-read their property. Each string property holds no copy of its
 * own and returns whatever Lang gives at the moment it is read.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using HandyControl.Tools;

namespace AlveTo.Gui.Properties.Langs
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF can listen on an instance. The statics are the
    /// entry points, and they need the resource-registered instance because the event belongs to an
    /// object, not to the type. Another LangProvider created by hand would receive no notifications
    /// from the Culture setter, since the setter raises events only through Instance. Binding
    /// directly to such a second object would show text once but not follow later switches.
    /// </summary>
    public class LangProvider : INotifyPropertyChanged
    {
                /// <summary>
                /// Looked up on every access through HandyControl's ResourceHelper with the key
                /// ApplicationLangs, so nothing is cached in this class. A LangProvider must be
                /// registered under that key before Culture is set or SetLang is called. SetLang
                /// uses this object as the binding source and the Culture setter raises its events
                /// on it. The two sides only meet when the lookup hands back the same object each
                /// time.
                /// </summary>
                internal static LangProvider Instance
        {
            get { return ResourceHelper.GetResource<LangProvider>(@"ApplicationLangs"); }
        }

                /// <summary>
                /// English name of the last culture applied through the Culture setter. It is null
                /// until the first successful set, so the first non-null culture always passes the
                /// duplicate check. Nothing else in this class writes it, so a change made directly
                /// to Lang.Culture elsewhere leaves this name unchanged, and the next set is
                /// compared against the stale name.
                /// </summary>
                static String CultureInfoStr;
        /// <summary>
        /// The getter reads straight through to Lang.Culture, so it reports whatever Lang holds,
        /// including a culture assigned without this setter. The setter is the path that also
        /// refreshes bindings; assigning Lang.Culture directly switches lookups but raises no
        /// change events.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return Lang.Culture; }
            set
            {
                // A null culture is ignored as a whole: Lang.Culture, the recorded name and every
                // bound text stay as they were, and no event is raised.
                if (value == null)
                {
                    return;
                }

                // Repeated sets are filtered by EnglishName, not by reference or culture code. For
                // example, if a ru-RU culture is set twice in a row, the first call applies and
                // notifies. The second call finds the same English name already recorded and
                // returns before touching anything. Two different cultures with an equal
                // EnglishName would be treated as the same one. The check looks at the recorded
                // name, not at the current Lang.Culture.
                if (Object.Equals(CultureInfoStr, value.EnglishName))
                {
                    return;
                }

                // Lang.Culture is assigned before any event is raised, so the bindings that
                // re-read their properties in response to UpdateLangs do so after the switch has
                // happened. Raising the events first would make that re-read run while the
                // previous culture is still in place.
                Lang.Culture               = value;
                // The name is recorded after the culture is applied and before the refresh, so
                // another set with the same culture is skipped, even one made from a handler that
                // runs during the refresh.
                CultureInfoStr = value.EnglishName;

                // Goes through Instance because the events live on the resource-registered object.
                // The call raises one PropertyChanged per string name, and the handlers run
                // synchronously on the calling thread before the setter returns. A language switch
                // from a worker thread would therefore run the bound elements' handlers off the UI
                // thread.
                Instance.UpdateLangs();
            }
        }
        /// <summary>
        /// One-off lookup for code that needs a string without a binding, such as message text
        /// built at the moment it is shown. The result is a plain string and does not follow later
        /// culture switches. ResourceManager.GetString returns null for a key that does not exist.
        /// </summary>
        /// <param name="key">Resource key name.</param>
        /// <returns>Language value.</returns>
        public static String GetLang(String key)
        {
            // Lang.Culture is passed explicitly so the lookup uses the culture chosen through the
            // Culture setter. When Lang.Culture is null, ResourceManager uses the thread's current
            // UI culture instead. Keys here are resource names, not the property names SetLang
            // needs, although in this class the two are written identically.
            return Lang.ResourceManager.GetString(key, Lang.Culture);
        }
        /// <summary>
        /// Binds the given property of the element to this provider one-way. The key is used as a
        /// binding path on Instance, so it must be the exact name of one of the string properties
        /// below, not just a resource name. Because the source is Instance, the target refreshes
        /// whenever UpdateLangs raises that name.
        /// </summary>
        /// <param name="dependencyObject">Dependency object.</param>
        /// <param name="dependencyProperty">Dependency property.</param>
        /// <param name="key">Lang key.</param>
        public static void SetLang(DependencyObject dependencyObject, DependencyProperty dependencyProperty, String key)
        {
            // A new Binding is built per call with the provider as explicit Source, so it does not
            // depend on the element's DataContext. Setting it replaces any earlier binding or
            // local value on that property. For example, SetLang(button,
            // ContentControl.ContentProperty, "Cancel") shows the current Cancel text and updates
            // it on the next Culture change. OneWay fits because every string property here is
            // get-only.
            BindingOperations.SetBinding(dependencyObject, dependencyProperty,
                                         new Binding(key)
                                         {
                                             Source = Instance,
                                             Mode   = BindingMode.OneWay,
                                         });
        }
                /// <summary>
                /// Private, and called in this class only through Instance from the Culture setter.
                /// Each literal must equal a property name exactly, spelling included, because WPF
                /// matches the event's name against each binding path. A string property without a
                /// matching line here keeps its old text after a switch until its binding is
                /// rebuilt. The calls follow the alphabetical order of the Strings region, which
                /// makes a missing or extra name easier to spot.
                /// </summary>
                void UpdateLangs()
        {
            OnPropertyChanged(@"AboutWindowConnectorVersion");
            OnPropertyChanged(@"AboutWindowGameLauncherVersion");
            OnPropertyChanged(@"AboutWindowGuiVersion");
            OnPropertyChanged(@"AboutWindowNotFound");
            OnPropertyChanged(@"AboutWindowTitle");
            OnPropertyChanged(@"AboutWindowUjApiVersion");
            OnPropertyChanged(@"Add");
            OnPropertyChanged(@"AddGameByUrlExceptionCaption");
            OnPropertyChanged(@"AddGameByUrlExceptionTitle");
            OnPropertyChanged(@"AddGameByUrlUnknownVersion");
            OnPropertyChanged(@"AddGameByUrlVersionDisabled");
            OnPropertyChanged(@"ApplicationUnhandledExceptionCaption");
            OnPropertyChanged(@"ApplicationUnhandledExceptionTitle");
            OnPropertyChanged(@"Apply");
            OnPropertyChanged(@"Browse");
            OnPropertyChanged(@"Cancel");
            OnPropertyChanged(@"ConditionVariableSourceDescription");
            OnPropertyChanged(@"ConditionVariableSourceSetupVariableName");
            OnPropertyChanged(@"ConditionVariableSourceVariableDuplicateError");
            OnPropertyChanged(@"ConditionVariableSourceVariableNameError");
            OnPropertyChanged(@"Create");
            OnPropertyChanged(@"CustomSlotPresetOpenDebugger");
            OnPropertyChanged(@"CustomSlotPresetPreview");
            OnPropertyChanged(@"CustomSlotPresetSetupActions");
            OnPropertyChanged(@"CustomSlotPresetSetupConditions");
            OnPropertyChanged(@"CustomSlotPresetSetupCopyPreset");
            OnPropertyChanged(@"CustomSlotPresetSetupCreateCondition");
            OnPropertyChanged(@"CustomSlotPresetSetupCreateConditionSource");
            OnPropertyChanged(@"CustomSlotPresetSetupCreateWebSource");
            OnPropertyChanged(@"CustomSlotPresetSetupDefaultValue");
            OnPropertyChanged(@"CustomSlotPresetSetupDescription");
            OnPropertyChanged(@"CustomSlotPresetSetupDownloadCounter");
            OnPropertyChanged(@"CustomSlotPresetSetupEnablePreset");
            OnPropertyChanged(@"CustomSlotPresetSetupHandicap");
            OnPropertyChanged(@"CustomSlotPresetSetupMainSettings");
            OnPropertyChanged(@"CustomSlotPresetSetupNickname");
            OnPropertyChanged(@"CustomSlotPresetSetupOperator");
            OnPropertyChanged(@"CustomSlotPresetSetupPrefix");
            OnPropertyChanged(@"CustomSlotPresetSetupPresetName");
            OnPropertyChanged(@"CustomSlotPresetSetupRace");
            OnPropertyChanged(@"CustomSlotPresetSetupServerPriority");
            OnPropertyChanged(@"CustomSlotPresetSetupTeam");
            OnPropertyChanged(@"CustomSlotPresetSetupType");
            OnPropertyChanged(@"CustomSlotPresetSetupValue");
            OnPropertyChanged(@"CustomSlotPresetSetupVariable");
            OnPropertyChanged(@"CustomSlotPresetSetupVariableSources");
            OnPropertyChanged(@"CustomSlotsConfigurationClipboardEmpty");
            OnPropertyChanged(@"CustomSlotsConfigurationImportPreset");
            OnPropertyChanged(@"CustomSlotsConfigurationNewPreset");
            OnPropertyChanged(@"CustomSlotsConfigurationPresetParseError");
            OnPropertyChanged(@"CustomSlotsConfigurationRemovePreset");
            OnPropertyChanged(@"Delete");
            OnPropertyChanged(@"Download");
            OnPropertyChanged(@"EnumConditionSetupActions");
            OnPropertyChanged(@"EnumConditionSetupCreateCondition");
            OnPropertyChanged(@"EnumConditionSetupNewVariableName");
            OnPropertyChanged(@"EnumConditionSetupOperator");
            OnPropertyChanged(@"EnumConditionSetupResult");
            OnPropertyChanged(@"EnumConditionSetupSetupDefaultValue");
            OnPropertyChanged(@"EnumConditionSetupValue");
            OnPropertyChanged(@"EnumConditionSetupVariable");
            OnPropertyChanged(@"Error");
            OnPropertyChanged(@"GameLauncherConfigurationDataEntryError");
            OnPropertyChanged(@"GameLauncherConfigurationDefaultVersion");
            OnPropertyChanged(@"GameLauncherConfigurationDeveloperMode");
            OnPropertyChanged(@"GameLauncherConfigurationFastMenu");
            OnPropertyChanged(@"GameLauncherConfigurationMapLimitBypass");
            OnPropertyChanged(@"GameLauncherConfigurationOpenGL");
            OnPropertyChanged(@"GameLauncherConfigurationRunConfiguration");
            // This literal and the property further down share the exact spelling
            // GameLauncherConfigurationVersionErrorLablel. Changing one without the other, or
            // without the XAML paths that use it, stops that text from refreshing.
            OnPropertyChanged(@"GameLauncherConfigurationVersionErrorLablel");
            OnPropertyChanged(@"GameLauncherConfigurationWindowMode");
            OnPropertyChanged(@"GameListActions");
            OnPropertyChanged(@"GameListGameName");
            OnPropertyChanged(@"GameListPatch");
            OnPropertyChanged(@"GameUrlModalWindowLabel");
            OnPropertyChanged(@"GameUrlModalWindowTitle");
            OnPropertyChanged(@"GameVersionConfigurationCreateShortcut");
            OnPropertyChanged(@"GameVersionConfigurationCustomVersionInfo");
            OnPropertyChanged(@"GameVersionConfigurationElevationWarning");
            OnPropertyChanged(@"GameVersionConfigurationExecutablePath");
            OnPropertyChanged(@"GameVersionConfigurationIncorrectPathError");
            // Same rule as above for the exact spelling GameVersionConfigurationPathErrorLable:
            // the literal, the property and any binding path must match character for character.
            OnPropertyChanged(@"GameVersionConfigurationPathErrorLable");
            OnPropertyChanged(@"GeneralConfigurationAdditionalSettings");
            OnPropertyChanged(@"GeneralConfigurationAlwaysBroadcastAllGames");
            OnPropertyChanged(@"GeneralConfigurationBotConnectViaSocks");
            OnPropertyChanged(@"GeneralConfigurationConnectorPort");
            OnPropertyChanged(@"GeneralConfigurationDaysLogSaveDuration");
            OnPropertyChanged(@"GeneralConfigurationElevationRun");
            OnPropertyChanged(@"GeneralConfigurationEnableGProxy");
            OnPropertyChanged(@"GeneralConfigurationEnableHttpMapDownloader");
            OnPropertyChanged(@"GeneralConfigurationEnableLogsRecord");
            OnPropertyChanged(@"GeneralConfigurationEnableSocks");
            OnPropertyChanged(@"GeneralConfigurationHttpViaSocks");
            OnPropertyChanged(@"GeneralConfigurationLanguage");
            OnPropertyChanged(@"GeneralConfigurationLogsPath");
            OnPropertyChanged(@"GeneralConfigurationMainSettings");
            OnPropertyChanged(@"GeneralConfigurationMaximizeWindowAfterGameStart");
            OnPropertyChanged(@"GeneralConfigurationOpenUpdater");
            OnPropertyChanged(@"GeneralConfigurationRegisterProtocolHandler");
            OnPropertyChanged(@"GeneralConfigurationSiteLinkWarning");
            OnPropertyChanged(@"GeneralConfigurationSocksHost");
            OnPropertyChanged(@"GeneralConfigurationSocksPassword");
            OnPropertyChanged(@"GeneralConfigurationSocksPort");
            OnPropertyChanged(@"GeneralConfigurationSocksUsername");
            OnPropertyChanged(@"GeneralConfigurationTheme");
            OnPropertyChanged(@"GeneralConfigurationUnregisterProtocolHandler");
            OnPropertyChanged(@"LangComment");
            // The language names are refreshed like any other string, so text bound to them is
            // shown in the newly chosen culture right after the switch.
            OnPropertyChanged(@"LanguageEnglish");
            OnPropertyChanged(@"LanguageRussian");
            OnPropertyChanged(@"LaunchGameCommandCustomVersionStart");
            OnPropertyChanged(@"LaunchGameCommandDeprecatedProduct");
            OnPropertyChanged(@"LaunchGameCommandElevationRequired");
            OnPropertyChanged(@"LaunchGameCommandGameAlreadyStarted");
            OnPropertyChanged(@"LaunchGameCommandGameEventExists");
            OnPropertyChanged(@"LaunchGameCommandGameVersionMismatch");
            OnPropertyChanged(@"LaunchGameCommandNotInstalledProduct");
            OnPropertyChanged(@"LaunchGameCommandRunErrorTitle");
            OnPropertyChanged(@"LaunchGameCommandUnexpectedException");
            OnPropertyChanged(@"LaunchGameLaunchWarcraft");
            // The literal LogWindowTite matches its property's spelling exactly; a binding path or
            // a literal spelled differently would be neither found nor notified.
            OnPropertyChanged(@"LogWindowTite");
            OnPropertyChanged(@"MainWindowTitle");
            OnPropertyChanged(@"MainWindowUpdaterCheckErrorNotification");
            OnPropertyChanged(@"MainWindowUpdaterDeprecatedNotification");
            OnPropertyChanged(@"Ok");
            OnPropertyChanged(@"SettingsWindowGame");
            OnPropertyChanged(@"SettingsWindowGeneral");
            OnPropertyChanged(@"SettingsWindowReloadConnector");
            OnPropertyChanged(@"SettingsWindowSlots");
            OnPropertyChanged(@"SettingsWindowTitle");
            OnPropertyChanged(@"ThemeDark");
            OnPropertyChanged(@"ThemeLight");
            OnPropertyChanged(@"UpdaterWindowConnectorDescription");
            OnPropertyChanged(@"UpdaterWindowConnectorTitle");
            OnPropertyChanged(@"UpdaterWindowDeleteAbortCaption");
            OnPropertyChanged(@"UpdaterWindowDeleteModule");
            OnPropertyChanged(@"UpdaterWindowDeleteSuccessCaption");
            OnPropertyChanged(@"UpdaterWindowDeleteTitle");
            OnPropertyChanged(@"UpdaterWindowDownloadModule");
            OnPropertyChanged(@"UpdaterWindowInstallUpdate");
            OnPropertyChanged(@"UpdaterWindowTitle");
            OnPropertyChanged(@"UpdaterWindowUjApiDescription");
            OnPropertyChanged(@"UpdaterWindowUjApiTitle");
            OnPropertyChanged(@"UpdaterWindowUpdateAbortCaption");
            OnPropertyChanged(@"UpdaterWindowUpdateSuccessCaption");
            OnPropertyChanged(@"UpdaterWindowUpdateTitle");
            OnPropertyChanged(@"VariableSourceEditorAdditionalSettings");
            OnPropertyChanged(@"VariableSourceEditorMainSettings");
            OnPropertyChanged(@"VariableSourceEditorSourceError");
            OnPropertyChanged(@"VariableSourceEditorSourceErrorNotify");
            OnPropertyChanged(@"VariableSourceEditorSourceErrorNotifyTitle");
            OnPropertyChanged(@"VariableSourceEditorSourceUrl");
            OnPropertyChanged(@"VariableSourceEditorUrlIncorrect");
            OnPropertyChanged(@"VariableSourceEditorVariablePrefix");
            OnPropertyChanged(@"VariableSourceEditorWindowConditionTitle");
            OnPropertyChanged(@"VariableSourceEditorWindowTitle");
            // A string property added after this one needs its own line here as well; without it,
            // a new property compiles and binds, but does not change when the culture does.
            OnPropertyChanged(@"VariableSourceEditorWindowWebTitle");
        }

        #region [Strings]
        /// <summary>
        /// Each property below is get-only and forwards to the member of Lang with the same name,
        /// reading it on every get. A binding that re-reads after an event from UpdateLangs
        /// therefore receives the text Lang holds at that moment. Adding a string takes three
        /// steps: add the entry to Lang, add a property here with the same name, and add that name
        /// to UpdateLangs. The property name is what SetLang and XAML use as the path.
        /// </summary>
        public String AboutWindowConnectorVersion
        {
            get { return Lang.AboutWindowConnectorVersion; }
        }
        public String AboutWindowGameLauncherVersion
        {
            get { return Lang.AboutWindowGameLauncherVersion; }
        }
        public String AboutWindowGuiVersion
        {
            get { return Lang.AboutWindowGuiVersion; }
        }
        public String AboutWindowNotFound
        {
            get { return Lang.AboutWindowNotFound; }
        }
        public String AboutWindowTitle
        {
            get { return Lang.AboutWindowTitle; }
        }
        public String AboutWindowUjApiVersion
        {
            get { return Lang.AboutWindowUjApiVersion; }
        }
        /// <summary>
        /// Short generic labels such as this one sit alphabetically among the screen-prefixed
        /// names. Only the name matters to a binding, not its position in the region or in
        /// UpdateLangs.
        /// </summary>
        public String Add
        {
            get { return Lang.Add; }
        }
        public String AddGameByUrlExceptionCaption
        {
            get { return Lang.AddGameByUrlExceptionCaption; }
        }
        public String AddGameByUrlExceptionTitle
        {
            get { return Lang.AddGameByUrlExceptionTitle; }
        }
        public String AddGameByUrlUnknownVersion
        {
            get { return Lang.AddGameByUrlUnknownVersion; }
        }
        public String AddGameByUrlVersionDisabled
        {
            get { return Lang.AddGameByUrlVersionDisabled; }
        }
        public String ApplicationUnhandledExceptionCaption
        {
            get { return Lang.ApplicationUnhandledExceptionCaption; }
        }
        public String ApplicationUnhandledExceptionTitle
        {
            get { return Lang.ApplicationUnhandledExceptionTitle; }
        }
        public String Apply
        {
            get { return Lang.Apply; }
        }
        public String Browse
        {
            get { return Lang.Browse; }
        }
        public String Cancel
        {
            get { return Lang.Cancel; }
        }
        public String ConditionVariableSourceDescription
        {
            get { return Lang.ConditionVariableSourceDescription; }
        }
        public String ConditionVariableSourceSetupVariableName
        {
            get { return Lang.ConditionVariableSourceSetupVariableName; }
        }
        public String ConditionVariableSourceVariableDuplicateError
        {
            get { return Lang.ConditionVariableSourceVariableDuplicateError; }
        }
        public String ConditionVariableSourceVariableNameError
        {
            get { return Lang.ConditionVariableSourceVariableNameError; }
        }
        public String Create
        {
            get { return Lang.Create; }
        }
        public String CustomSlotPresetOpenDebugger
        {
            get { return Lang.CustomSlotPresetOpenDebugger; }
        }
        public String CustomSlotPresetPreview
        {
            get { return Lang.CustomSlotPresetPreview; }
        }
        public String CustomSlotPresetSetupActions
        {
            get { return Lang.CustomSlotPresetSetupActions; }
        }
        public String CustomSlotPresetSetupConditions
        {
            get { return Lang.CustomSlotPresetSetupConditions; }
        }
        public String CustomSlotPresetSetupCopyPreset
        {
            get { return Lang.CustomSlotPresetSetupCopyPreset; }
        }
        public String CustomSlotPresetSetupCreateCondition
        {
            get { return Lang.CustomSlotPresetSetupCreateCondition; }
        }
        public String CustomSlotPresetSetupCreateConditionSource
        {
            get { return Lang.CustomSlotPresetSetupCreateConditionSource; }
        }
        public String CustomSlotPresetSetupCreateWebSource
        {
            get { return Lang.CustomSlotPresetSetupCreateWebSource; }
        }
        public String CustomSlotPresetSetupDefaultValue
        {
            get { return Lang.CustomSlotPresetSetupDefaultValue; }
        }
        public String CustomSlotPresetSetupDescription
        {
            get { return Lang.CustomSlotPresetSetupDescription; }
        }
        public String CustomSlotPresetSetupDownloadCounter
        {
            get { return Lang.CustomSlotPresetSetupDownloadCounter; }
        }
        public String CustomSlotPresetSetupEnablePreset
        {
            get { return Lang.CustomSlotPresetSetupEnablePreset; }
        }
        public String CustomSlotPresetSetupHandicap
        {
            get { return Lang.CustomSlotPresetSetupHandicap; }
        }
        public String CustomSlotPresetSetupMainSettings
        {
            get { return Lang.CustomSlotPresetSetupMainSettings; }
        }
        public String CustomSlotPresetSetupNickname
        {
            get { return Lang.CustomSlotPresetSetupNickname; }
        }
        public String CustomSlotPresetSetupOperator
        {
            get { return Lang.CustomSlotPresetSetupOperator; }
        }
        public String CustomSlotPresetSetupPrefix
        {
            get { return Lang.CustomSlotPresetSetupPrefix; }
        }
        public String CustomSlotPresetSetupPresetName
        {
            get { return Lang.CustomSlotPresetSetupPresetName; }
        }
        public String CustomSlotPresetSetupRace
        {
            get { return Lang.CustomSlotPresetSetupRace; }
        }
        public String CustomSlotPresetSetupServerPriority
        {
            get { return Lang.CustomSlotPresetSetupServerPriority; }
        }
        public String CustomSlotPresetSetupTeam
        {
            get { return Lang.CustomSlotPresetSetupTeam; }
        }
        public String CustomSlotPresetSetupType
        {
            get { return Lang.CustomSlotPresetSetupType; }
        }
        public String CustomSlotPresetSetupValue
        {
            get { return Lang.CustomSlotPresetSetupValue; }
        }
        public String CustomSlotPresetSetupVariable
        {
            get { return Lang.CustomSlotPresetSetupVariable; }
        }
        public String CustomSlotPresetSetupVariableSources
        {
            get { return Lang.CustomSlotPresetSetupVariableSources; }
        }
        public String CustomSlotsConfigurationClipboardEmpty
        {
            get { return Lang.CustomSlotsConfigurationClipboardEmpty; }
        }
        public String CustomSlotsConfigurationImportPreset
        {
            get { return Lang.CustomSlotsConfigurationImportPreset; }
        }
        public String CustomSlotsConfigurationNewPreset
        {
            get { return Lang.CustomSlotsConfigurationNewPreset; }
        }
        public String CustomSlotsConfigurationPresetParseError
        {
            get { return Lang.CustomSlotsConfigurationPresetParseError; }
        }
        public String CustomSlotsConfigurationRemovePreset
        {
            get { return Lang.CustomSlotsConfigurationRemovePreset; }
        }
        public String Delete
        {
            get { return Lang.Delete; }
        }
        public String Download
        {
            get { return Lang.Download; }
        }
        public String EnumConditionSetupActions
        {
            get { return Lang.EnumConditionSetupActions; }
        }
        public String EnumConditionSetupCreateCondition
        {
            get { return Lang.EnumConditionSetupCreateCondition; }
        }
        public String EnumConditionSetupNewVariableName
        {
            get { return Lang.EnumConditionSetupNewVariableName; }
        }
        public String EnumConditionSetupOperator
        {
            get { return Lang.EnumConditionSetupOperator; }
        }
        public String EnumConditionSetupResult
        {
            get { return Lang.EnumConditionSetupResult; }
        }
        public String EnumConditionSetupSetupDefaultValue
        {
            get { return Lang.EnumConditionSetupSetupDefaultValue; }
        }
        public String EnumConditionSetupValue
        {
            get { return Lang.EnumConditionSetupValue; }
        }
        public String EnumConditionSetupVariable
        {
            get { return Lang.EnumConditionSetupVariable; }
        }
        /// <summary>
        /// As a binding path, Error is resolved on the provider, because SetLang sets Source to
        /// Instance, so it cannot be confused with an Error member of the element's DataContext.
        /// </summary>
        public String Error
        {
            get { return Lang.Error; }
        }
        public String GameLauncherConfigurationDataEntryError
        {
            get { return Lang.GameLauncherConfigurationDataEntryError; }
        }
        public String GameLauncherConfigurationDefaultVersion
        {
            get { return Lang.GameLauncherConfigurationDefaultVersion; }
        }
        public String GameLauncherConfigurationDeveloperMode
        {
            get { return Lang.GameLauncherConfigurationDeveloperMode; }
        }
        public String GameLauncherConfigurationFastMenu
        {
            get { return Lang.GameLauncherConfigurationFastMenu; }
        }
        public String GameLauncherConfigurationMapLimitBypass
        {
            get { return Lang.GameLauncherConfigurationMapLimitBypass; }
        }
        public String GameLauncherConfigurationOpenGL
        {
            get { return Lang.GameLauncherConfigurationOpenGL; }
        }
        public String GameLauncherConfigurationRunConfiguration
        {
            get { return Lang.GameLauncherConfigurationRunConfiguration; }
        }
        /// <summary>
        /// A binding to this text must use the path GameLauncherConfigurationVersionErrorLablel
        /// exactly as written; the property, the Lang member and the UpdateLangs literal all use
        /// this spelling.
        /// </summary>
        public String GameLauncherConfigurationVersionErrorLablel
        {
            get { return Lang.GameLauncherConfigurationVersionErrorLablel; }
        }
        public String GameLauncherConfigurationWindowMode
        {
            get { return Lang.GameLauncherConfigurationWindowMode; }
        }
        public String GameListActions
        {
            get { return Lang.GameListActions; }
        }
        public String GameListGameName
        {
            get { return Lang.GameListGameName; }
        }
        public String GameListPatch
        {
            get { return Lang.GameListPatch; }
        }
        public String GameUrlModalWindowLabel
        {
            get { return Lang.GameUrlModalWindowLabel; }
        }
        public String GameUrlModalWindowTitle
        {
            get { return Lang.GameUrlModalWindowTitle; }
        }
        public String GameVersionConfigurationCreateShortcut
        {
            get { return Lang.GameVersionConfigurationCreateShortcut; }
        }
        public String GameVersionConfigurationCustomVersionInfo
        {
            get { return Lang.GameVersionConfigurationCustomVersionInfo; }
        }
        public String GameVersionConfigurationElevationWarning
        {
            get { return Lang.GameVersionConfigurationElevationWarning; }
        }
        public String GameVersionConfigurationExecutablePath
        {
            get { return Lang.GameVersionConfigurationExecutablePath; }
        }
        public String GameVersionConfigurationIncorrectPathError
        {
            get { return Lang.GameVersionConfigurationIncorrectPathError; }
        }
        /// <summary>
        /// The path for this text is GameVersionConfigurationPathErrorLable, spelled as here, and
        /// it must stay identical to the literal in UpdateLangs.
        /// </summary>
        public String GameVersionConfigurationPathErrorLable
        {
            get { return Lang.GameVersionConfigurationPathErrorLable; }
        }
        public String GeneralConfigurationAdditionalSettings
        {
            get { return Lang.GeneralConfigurationAdditionalSettings; }
        }
        public String GeneralConfigurationAlwaysBroadcastAllGames
        {
            get { return Lang.GeneralConfigurationAlwaysBroadcastAllGames; }
        }
        public String GeneralConfigurationBotConnectViaSocks
        {
            get { return Lang.GeneralConfigurationBotConnectViaSocks; }
        }
        public String GeneralConfigurationConnectorPort
        {
            get { return Lang.GeneralConfigurationConnectorPort; }
        }
        public String GeneralConfigurationDaysLogSaveDuration
        {
            get { return Lang.GeneralConfigurationDaysLogSaveDuration; }
        }
        public String GeneralConfigurationElevationRun
        {
            get { return Lang.GeneralConfigurationElevationRun; }
        }
        public String GeneralConfigurationEnableGProxy
        {
            get { return Lang.GeneralConfigurationEnableGProxy; }
        }
        public String GeneralConfigurationEnableHttpMapDownloader
        {
            get { return Lang.GeneralConfigurationEnableHttpMapDownloader; }
        }
        public String GeneralConfigurationEnableLogsRecord
        {
            get { return Lang.GeneralConfigurationEnableLogsRecord; }
        }
        public String GeneralConfigurationEnableSocks
        {
            get { return Lang.GeneralConfigurationEnableSocks; }
        }
        public String GeneralConfigurationHttpViaSocks
        {
            get { return Lang.GeneralConfigurationHttpViaSocks; }
        }
        /// <summary>
        /// This property is refreshed by UpdateLangs like the rest, so its own text changes in the
        /// same pass that applies the newly chosen culture.
        /// </summary>
        public String GeneralConfigurationLanguage
        {
            get { return Lang.GeneralConfigurationLanguage; }
        }
        public String GeneralConfigurationLogsPath
        {
            get { return Lang.GeneralConfigurationLogsPath; }
        }
        public String GeneralConfigurationMainSettings
        {
            get { return Lang.GeneralConfigurationMainSettings; }
        }
        public String GeneralConfigurationMaximizeWindowAfterGameStart
        {
            get { return Lang.GeneralConfigurationMaximizeWindowAfterGameStart; }
        }
        public String GeneralConfigurationOpenUpdater
        {
            get { return Lang.GeneralConfigurationOpenUpdater; }
        }
        public String GeneralConfigurationRegisterProtocolHandler
        {
            get { return Lang.GeneralConfigurationRegisterProtocolHandler; }
        }
        public String GeneralConfigurationSiteLinkWarning
        {
            get { return Lang.GeneralConfigurationSiteLinkWarning; }
        }
        /// <summary>
        /// The SOCKS entries return text taken from Lang, not any stored setting; no configuration
        /// value passes through this class.
        /// </summary>
        public String GeneralConfigurationSocksHost
        {
            get { return Lang.GeneralConfigurationSocksHost; }
        }
        public String GeneralConfigurationSocksPassword
        {
            get { return Lang.GeneralConfigurationSocksPassword; }
        }
        public String GeneralConfigurationSocksPort
        {
            get { return Lang.GeneralConfigurationSocksPort; }
        }
        public String GeneralConfigurationSocksUsername
        {
            get { return Lang.GeneralConfigurationSocksUsername; }
        }
        public String GeneralConfigurationTheme
        {
            get { return Lang.GeneralConfigurationTheme; }
        }
        public String GeneralConfigurationUnregisterProtocolHandler
        {
            get { return Lang.GeneralConfigurationUnregisterProtocolHandler; }
        }
        public String LangComment
        {
            get { return Lang.LangComment; }
        }
        /// <summary>
        /// Read from Lang under the current culture, so the English and Russian names are
        /// themselves shown in whichever language is active.
        /// </summary>
        public String LanguageEnglish
        {
            get { return Lang.LanguageEnglish; }
        }
        public String LanguageRussian
        {
            get { return Lang.LanguageRussian; }
        }
        public String LaunchGameCommandCustomVersionStart
        {
            get { return Lang.LaunchGameCommandCustomVersionStart; }
        }
        public String LaunchGameCommandDeprecatedProduct
        {
            get { return Lang.LaunchGameCommandDeprecatedProduct; }
        }
        public String LaunchGameCommandElevationRequired
        {
            get { return Lang.LaunchGameCommandElevationRequired; }
        }
        public String LaunchGameCommandGameAlreadyStarted
        {
            get { return Lang.LaunchGameCommandGameAlreadyStarted; }
        }
        public String LaunchGameCommandGameEventExists
        {
            get { return Lang.LaunchGameCommandGameEventExists; }
        }
        public String LaunchGameCommandGameVersionMismatch
        {
            get { return Lang.LaunchGameCommandGameVersionMismatch; }
        }
        public String LaunchGameCommandNotInstalledProduct
        {
            get { return Lang.LaunchGameCommandNotInstalledProduct; }
        }
        public String LaunchGameCommandRunErrorTitle
        {
            get { return Lang.LaunchGameCommandRunErrorTitle; }
        }
        public String LaunchGameCommandUnexpectedException
        {
            get { return Lang.LaunchGameCommandUnexpectedException; }
        }
        public String LaunchGameLaunchWarcraft
        {
            get { return Lang.LaunchGameLaunchWarcraft; }
        }
        /// <summary>
        /// Bindings must use LogWindowTite exactly as spelled here, matching both the Lang member
        /// and the UpdateLangs literal.
        /// </summary>
        public String LogWindowTite
        {
            get { return Lang.LogWindowTite; }
        }
        public String MainWindowTitle
        {
            get { return Lang.MainWindowTitle; }
        }
        public String MainWindowUpdaterCheckErrorNotification
        {
            get { return Lang.MainWindowUpdaterCheckErrorNotification; }
        }
        public String MainWindowUpdaterDeprecatedNotification
        {
            get { return Lang.MainWindowUpdaterDeprecatedNotification; }
        }
        public String Ok
        {
            get { return Lang.Ok; }
        }
        public String SettingsWindowGame
        {
            get { return Lang.SettingsWindowGame; }
        }
        public String SettingsWindowGeneral
        {
            get { return Lang.SettingsWindowGeneral; }
        }
        public String SettingsWindowReloadConnector
        {
            get { return Lang.SettingsWindowReloadConnector; }
        }
        public String SettingsWindowSlots
        {
            get { return Lang.SettingsWindowSlots; }
        }
        public String SettingsWindowTitle
        {
            get { return Lang.SettingsWindowTitle; }
        }
        /// <summary>
        /// Text kept from this property or from GetLang is a plain string of the culture active at
        /// that time; only live bindings to the provider follow a later switch.
        /// </summary>
        public String ThemeDark
        {
            get { return Lang.ThemeDark; }
        }
        public String ThemeLight
        {
            get { return Lang.ThemeLight; }
        }
        public String UpdaterWindowConnectorDescription
        {
            get { return Lang.UpdaterWindowConnectorDescription; }
        }
        public String UpdaterWindowConnectorTitle
        {
            get { return Lang.UpdaterWindowConnectorTitle; }
        }
        public String UpdaterWindowDeleteAbortCaption
        {
            get { return Lang.UpdaterWindowDeleteAbortCaption; }
        }
        public String UpdaterWindowDeleteModule
        {
            get { return Lang.UpdaterWindowDeleteModule; }
        }
        public String UpdaterWindowDeleteSuccessCaption
        {
            get { return Lang.UpdaterWindowDeleteSuccessCaption; }
        }
        public String UpdaterWindowDeleteTitle
        {
            get { return Lang.UpdaterWindowDeleteTitle; }
        }
        public String UpdaterWindowDownloadModule
        {
            get { return Lang.UpdaterWindowDownloadModule; }
        }
        public String UpdaterWindowInstallUpdate
        {
            get { return Lang.UpdaterWindowInstallUpdate; }
        }
        /// <summary>
        /// Like every property here, this reads Lang on each get, so the same binding can show a
        /// different string before and after a Culture set.
        /// </summary>
        public String UpdaterWindowTitle
        {
            get { return Lang.UpdaterWindowTitle; }
        }
        public String UpdaterWindowUjApiDescription
        {
            get { return Lang.UpdaterWindowUjApiDescription; }
        }
        public String UpdaterWindowUjApiTitle
        {
            get { return Lang.UpdaterWindowUjApiTitle; }
        }
        public String UpdaterWindowUpdateAbortCaption
        {
            get { return Lang.UpdaterWindowUpdateAbortCaption; }
        }
        public String UpdaterWindowUpdateSuccessCaption
        {
            get { return Lang.UpdaterWindowUpdateSuccessCaption; }
        }
        public String UpdaterWindowUpdateTitle
        {
            get { return Lang.UpdaterWindowUpdateTitle; }
        }
        public String VariableSourceEditorAdditionalSettings
        {
            get { return Lang.VariableSourceEditorAdditionalSettings; }
        }
        public String VariableSourceEditorMainSettings
        {
            get { return Lang.VariableSourceEditorMainSettings; }
        }
        public String VariableSourceEditorSourceError
        {
            get { return Lang.VariableSourceEditorSourceError; }
        }
        public String VariableSourceEditorSourceErrorNotify
        {
            get { return Lang.VariableSourceEditorSourceErrorNotify; }
        }
        public String VariableSourceEditorSourceErrorNotifyTitle
        {
            get { return Lang.VariableSourceEditorSourceErrorNotifyTitle; }
        }
        public String VariableSourceEditorSourceUrl
        {
            get { return Lang.VariableSourceEditorSourceUrl; }
        }
        public String VariableSourceEditorUrlIncorrect
        {
            get { return Lang.VariableSourceEditorUrlIncorrect; }
        }
        public String VariableSourceEditorVariablePrefix
        {
            get { return Lang.VariableSourceEditorVariablePrefix; }
        }
        public String VariableSourceEditorWindowConditionTitle
        {
            get { return Lang.VariableSourceEditorWindowConditionTitle; }
        }
        public String VariableSourceEditorWindowTitle
        {
            get { return Lang.VariableSourceEditorWindowTitle; }
        }
        /// <summary>
        /// Last pass-through in the region; its name is also the final entry in UpdateLangs, and
        /// the two lists are meant to move together when strings are added or removed.
        /// </summary>
        public String VariableSourceEditorWindowWebTitle
        {
            get { return Lang.VariableSourceEditorWindowWebTitle; }
        }
        #endregion

        /// <summary>
        /// Raised when a language property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on the calling thread. The Culture setter calls this once per string property, so
        /// a language switch should happen where the bound elements can be updated, normally the UI
        /// thread.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The null-conditional invoke reads the delegate once, so a handler removed between
            // the check and the call cannot cause a null reference. With no subscribers the call
            // does nothing. A new event-args object is created for every name passed in, so one
            // Culture switch allocates one per line in UpdateLangs.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
