using AlveTo.Gui.Models.Settings;
using AlveTo.Connector.Features;
using AlveTo.Connector.Models;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.GameLauncher.Models;
using AlveTo.Gui.Services.Updater;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Interop;

namespace AlveTo.Gui.Services
{
	public class SettingsService
    {
        private readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
            Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) =>
            {
                // Restore problem with loading settings
                args.ErrorContext.Handled = true;
            },
        };

        private class SerializeSettings: IValidableSettings
        {
            public GeneralConfigurationModel GeneralConfigurationModel { get; set; }

            public GameLauncherConfigurationModel GameLauncherConfigurationModel { get; set; }

            public CustomSlotsDataConfigurationModel CustomSlotsDataConfigurationModel { get; set; }

            public Dictionary<string, string> VariableDebuggerCoreVariables { get; set; }

            public bool Validate()
            {
                GeneralConfigurationModel?.Validate();
                GameLauncherConfigurationModel?.Validate();
                CustomSlotsDataConfigurationModel?.Validate();
                if (VariableDebuggerCoreVariables != null)
                {
                    var invalids = VariableDebuggerCoreVariables.Where(f => f.Value == null || !GameLauncher.GameLauncher.AvailableVersions.ContainsKey(f.Key)).ToArray();
                    foreach (var i in invalids)
                    {
                        VariableDebuggerCoreVariables.Remove(i.Key);
                    }
                }
                return true;
            }
        }

        public Dictionary<string, string> VariableDebuggerCoreVariables { get; set; }

        public GeneralConfigurationModel GeneralConfigurationModel { get; set; }

        public GameLauncherConfigurationModel GameLauncherConfiguration { get; set; }

        public CustomSlotsDataConfigurationModel CustomSlotsDataConfigurationModel { get; set; }


        public void LoadSettings(string path)
        {
            SerializeSettings settings = null;
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);
                settings = JsonConvert.DeserializeObject<SerializeSettings>(json, jsonSettings);
                settings?.Validate();
            }
            if (settings is null)
                settings = new SerializeSettings();
            GeneralConfigurationModel = settings.GeneralConfigurationModel ?? new GeneralConfigurationModel();
            GameLauncherConfiguration = settings.GameLauncherConfigurationModel ?? new GameLauncherConfigurationModel();
            CustomSlotsDataConfigurationModel = settings.CustomSlotsDataConfigurationModel ?? new CustomSlotsDataConfigurationModel();
            VariableDebuggerCoreVariables = settings.VariableDebuggerCoreVariables ?? new Dictionary<string, string>();
        }

        public void SaveSettings(string path)
        {
            var json = JsonConvert.SerializeObject(new SerializeSettings()
            {
                GeneralConfigurationModel = GeneralConfigurationModel,
                GameLauncherConfigurationModel = GameLauncherConfiguration,
                VariableDebuggerCoreVariables = VariableDebuggerCoreVariables,
                CustomSlotsDataConfigurationModel = CustomSlotsDataConfigurationModel,
            }, jsonSettings);
            File.WriteAllText(path, json);
        }

        public GameVersionConfigurationModel GetVersionSettings(GameLauncher.Models.IVersion version)
        {
            GameVersionConfigurationModel versionConfiguration;
            GameLauncherConfiguration.VersionsConfig.TryGetValue(version.Name, out versionConfiguration);
            if (versionConfiguration != null)
                return versionConfiguration;
            return new GameVersionConfigurationModel() { IsEnabled = false, Path = "" };
        }

        public GameVersionConfigurationModel GetVersionSettings(string version)
        {
            return GetVersionSettings(App.Current.GameLauncherService.Versions[version]);
        }

        public WarcraftSettings GetLaunchSettings(string version)
        {   
            return new UjApiSettings()
            {
                LuaDevMode = GameLauncherConfiguration.DevMode,
                OpenGlMode = GameLauncherConfiguration.OpenGlMode,
                UjApiDevMode = GameLauncherConfiguration.DevMode,
                UjApiPath = Path.Combine(UjApiProduct.UjApiPath, UjApiProduct.UjApiExecutable),
                WindowMode = GameLauncherConfiguration.WindowMode,
                WarcraftPath = GameLauncherConfiguration.VersionsConfig[version].Path,
            };
        }

        public Settings GetConnectorSettings()
        {
            if (GeneralConfigurationModel == null)
                throw new InvalidOperationException("GeneralConfigurationModel not loaded");
            var result = new Settings()
            {
                HostPort = GeneralConfigurationModel.ConnectorPort,
            };
            if (GeneralConfigurationModel.SocksEnabled)
            {
                result.SocksOptions = new SocksOptions()
                {
                    SocksHost = GeneralConfigurationModel.SocksHost,
                    SocksPort = GeneralConfigurationModel.SocksPort,
                };
            }
            return result;
        }

        public List<IFeatureFactory> GetFeatures()
        {
            var result = new List<IFeatureFactory>();
            result.Add(new ReforgedHelperFactory());
            if (GeneralConfigurationModel?.AllowGProxyFeature ?? false)
                result.Add(new GProxyFactory());
            if (GeneralConfigurationModel?.AllowHttpMapDownloaderFeature ?? false)
                result.Add(new HttpMapDownloaderFactory());
            result.Add(new CustomSlotDataFactory(new ClientSlotInitializer(App.Current.CustomSlotsService.GetSlotsPreset)));
            return result;
        }
    }
}
