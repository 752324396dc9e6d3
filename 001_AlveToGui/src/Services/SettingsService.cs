/*
 * Holds the application's settings in memory and loads and saves them as one indented JSON file.
 * It also turns them into what other services need: connector settings, launch settings, a web
 * proxy and the list of connector features. LoadSettings must run first; after it, every section
 * property is non-null, because missing or unreadable parts fall back to fresh defaults.
 * SaveSettings writes the same sections back through the private SerializeSettings type, so that
 * type defines the file layout. The getters read live values, so changes to the section objects
 * show up on the next call without a reload.
 */
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Gui.Models.Settings;
using AlveTo.GameLauncher;
using AlveTo.GameLauncher.Models;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Serialization;
using AlveTo.Gui.Services.Updater;

namespace AlveTo.Gui.Services
{
    public class SettingsService
    {
        /// <summary>
        /// Shared by load and save. Auto type names write a $type marker only where the runtime
        /// type differs from the declared one, and null members are left out of the file. The Error
        /// handler marks every error handled, so a bad member is skipped instead of failing the
        /// whole load.
        /// </summary>
        public static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
            // Restore problem with loading settings
            Error = (sender, args) => args.ErrorContext.Handled = true
        };

        /// <summary>
        /// The on-disk shape; every section is nullable because any of them may be absent from the
        /// file.
        /// </summary>
        private class SerializeSettings : IValidableSettings
        {
            public GeneralConfigurationModel? GeneralConfigurationModel { get; set; }
            public GameLauncherConfigurationModel? GameLauncherConfigurationModel { get; set; }
            public CustomSlotsDataConfigurationModel? CustomSlotsDataConfigurationModel { get; set; }
            public Dictionary<string, string>? VariableDebuggerCoreVariables { get; set; }
            public HashSet<string>? OneTimeRunScript { get; set; }

            public bool Validate()
            {
                GeneralConfigurationModel?.Validate();
                GameLauncherConfigurationModel?.Validate();
                CustomSlotsDataConfigurationModel?.Validate();

                // Entries whose value is null are dropped. ToArray takes a copy first so the
                // dictionary is not changed while it is being enumerated. Validate always reports
                // true.
                if (VariableDebuggerCoreVariables != null)
                {
                    foreach (var filtered in VariableDebuggerCoreVariables.Where(f => f.Value is null).ToArray())
                        VariableDebuggerCoreVariables.Remove(filtered.Key);
                }

                return true;
            }
        }

        public Dictionary<string, string> VariableDebuggerCoreVariables { get; set; }

        public HashSet<string> OneTimeRunScript { get; set; }

        public GeneralConfigurationModel GeneralConfigurationModel { get; set; }

        public GameLauncherConfigurationModel GameLauncherConfiguration{ get; set; }

        public CustomSlotsDataConfigurationModel CustomSlotsDataConfigurationModel { get; set; }

        public void LoadSettings(string path)
        {
            SerializeSettings settings = null;
            // A missing file, or JSON that deserializes to null such as the literal null, leaves
            // settings null, and the defaults below apply.
            if (File.Exists(path))
            {
                settings = JsonConvert.DeserializeObject<SerializeSettings>(File.ReadAllText(path), jsonSettings);
                if (settings != null)
                {
                    settings.Validate();
                    if (settings.OneTimeRunScript is null)
                        settings.OneTimeRunScript = new HashSet<string>();
                }
            }
            if (settings is null)
            {
                settings = new SerializeSettings();
            }


            // Each section falls back to a new default when absent, so callers never see a null
            // section after loading.
            GeneralConfigurationModel = settings.GeneralConfigurationModel ?? new GeneralConfigurationModel();
            GameLauncherConfiguration = settings.GameLauncherConfigurationModel ?? new GameLauncherConfigurationModel();
            CustomSlotsDataConfigurationModel = settings.CustomSlotsDataConfigurationModel ?? new CustomSlotsDataConfigurationModel();
            VariableDebuggerCoreVariables = settings.VariableDebuggerCoreVariables ?? new Dictionary<string, string>();
            OneTimeRunScript = settings.OneTimeRunScript ?? new HashSet<string>();
        }


        public void SaveSettings(string path)
        {
            var data = new SerializeSettings()
            {
                GeneralConfigurationModel = this.GeneralConfigurationModel,
                GameLauncherConfigurationModel = this.GameLauncherConfiguration,
                VariableDebuggerCoreVariables = this.VariableDebuggerCoreVariables,
                CustomSlotsDataConfigurationModel = this.CustomSlotsDataConfigurationModel,
                OneTimeRunScript = this.OneTimeRunScript
            };

            File.WriteAllText(path, JsonConvert.SerializeObject(data, jsonSettings));
        }

        /// <summary>
        /// A version with no entry, or with a null entry, gets a disabled default with an empty
        /// path. That default is not added to VersionsConfig, so changes made to it are not kept or
        /// saved.
        /// </summary>
        public GameVersionConfigurationModel GetVersionSettings(IVersion version)
        {
            if (!(GameLauncherConfiguration.VersionsConfig.TryGetValue(version.Name, out var gameSettings)) || gameSettings is null)
            {
                gameSettings = new GameVersionConfigurationModel()
                {
                    IsEnabled = false,
                    Path = ""
                };
            }
            return gameSettings;
        }

        public GameVersionConfigurationModel GetVersionSettings(string version) => GetVersionSettings(App.Current.GameLauncherService.Versions[version]);

        /// <summary>
        /// Both dev mode flags come from the single DevMode setting. The UjApi launcher path is the
        /// UjApi folder beside the entry assembly plus its executable name, and the game path comes
        /// from the version's entry in VersionsConfig.
        /// </summary>
        public WarcraftSettings GetLaunchSettings(string version)
        {
            return new UjApiSettings()
            {
                LuaDevMode = GameLauncherConfiguration.DevMode,
                OpenGlMode = GameLauncherConfiguration.OpenGlMode,
                UjApiDevMode = GameLauncherConfiguration.DevMode,
                FastMenu = GameLauncherConfiguration.FastMenu,
                MapLimitBypass = GameLauncherConfiguration.MapLimitBypass,
                UjApiPath = System.IO.Path.Combine(UjApiProduct.UjApiPath, UjApiProduct.UjApiExecutable),
                WindowMode = GameLauncherConfiguration.WindowMode,
                WarcraftPath = GameLauncherConfiguration.VersionsConfig[version].Path
            };
        }

        internal IWebProxy GetWebProxy()
        {
            // There is no proxy unless SOCKS is on and HTTP traffic is set to go through it.
            // Credentials are attached only when both username and password are non-empty; a
            // username with an empty password gives a proxy without credentials.
            if (!GeneralConfigurationModel.SocksEnabled || !GeneralConfigurationModel.HttpViaSocks)
                return null;

            var proxy = new WebProxy($"socks5://{GeneralConfigurationModel.SocksHost}:{GeneralConfigurationModel.SocksPort}");
            if (string.IsNullOrEmpty(GeneralConfigurationModel.SocksUsername) || string.IsNullOrEmpty(GeneralConfigurationModel.SocksPassword))
                return proxy;

            proxy.Credentials = new NetworkCredential(GeneralConfigurationModel.SocksUsername, GeneralConfigurationModel.SocksPassword);
            return proxy;
        }

        public Settings GetConnectorSettings()
        {
            // Guards against use before LoadSettings.
            if (GeneralConfigurationModel is null)
                throw new InvalidOperationException("GeneralConfigurationModel not loaded");

            var res = new Settings()
            {
                HostPort = GeneralConfigurationModel.ConnectorPort,
                MaximizeWindowAfterStart = GeneralConfigurationModel.MaximizeGameWindowAfterStart
            };
            // SOCKS options are set only when SOCKS is enabled; otherwise this method leaves them
            // unset.
            if (GeneralConfigurationModel.SocksEnabled)
            {
                res.SocksOptions = new SocksOptions()
                {
                    SocksHost = GeneralConfigurationModel.SocksHost,
                    SocksPort = GeneralConfigurationModel.SocksPort,
                    HttpRequestsViaSocks = GeneralConfigurationModel.HttpViaSocks,
                    BotConnectViaSocks = GeneralConfigurationModel.BotConnectViaSocks,
                    SocksPassword = GeneralConfigurationModel.SocksPassword,
                    SocksUsername = GeneralConfigurationModel.SocksUsername,
                };
            }
            return res;
        }

        /// <summary>
        /// ReforgedHelper and custom slot data are always added; GProxy and the HTTP map downloader
        /// are added only when their flags are on, and a missing general section counts as off. The
        /// slot initializer gets GetSlotsPreset as a delegate, so the preset is read when the
        /// feature asks for it, not here.
        /// </summary>
        public List<IFeatureFactory> GetFeatures()
        {
            var features = new List<IFeatureFactory>();

            features.Add(new ReforgedHelperFactory());

            if (GeneralConfigurationModel?.AllowGProxyFeature ?? false)
                features.Add(new GProxyFactory());

            if (GeneralConfigurationModel?.AllowHttpMapDownloaderFeature ?? false)
                features.Add(new HttpMapDownloaderFactory());

            features.Add(new CustomSlotDataFactory(new ClientSlotInitializer(App.Current.CustomSlotsService.GetSlotsPreset)));


            return features;
        }
    }
}
