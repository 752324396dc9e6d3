/*
 * Edits the launcher settings. It copies the global flags from a GameLauncherConfigurationModel
 * and builds one version view model per version known to the launcher service. It also tracks
 * which non-custom versions have the patch enabled, so that a default version can be picked among
 * them. Property changes on each version flow into GameVersion_PropertyChanged, which keeps
 * EnabledVersions and DefaultVersion in step and recomputes ErrorString. BuildConfiguration turns
 * the current state back into a model and refuses while an error is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Lang = AlveTo.Gui.Properties.Langs.Lang;

namespace AlveTo.Gui.ViewModels
{
    internal class GameLauncherConfigurationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder, IErrorHolder
    {
        private ObservableCollection<GameVersionConfigurationViewModel> _versionConfigurations;
        private string _errorString;
        private string _defaultVersion;
        private bool _defaultVersionEnabled;
        private bool _windowMode;
        private bool _openGlMode;
        private bool _devMode;
        private bool _mapLimitBypas;
        private bool _fastMenu;

        [Reactive]
        public ObservableCollection<GameVersionConfigurationViewModel> VersionConfigurations
        {
            get => _versionConfigurations;
            set => this.RaiseAndSetIfChanged(ref _versionConfigurations, value);
        }

        /// <summary>
        /// Holds the keys of versions whose patch is enabled and that are not custom. It is the set
        /// a default version may be chosen from.
        /// </summary>
        public ObservableCollection<string> EnabledVersions { get; }

        [Reactive]
        public string ErrorString
        {
            get => _errorString;
            set => this.RaiseAndSetIfChanged(ref _errorString, value);
        }

        [Reactive]
        public string DefaultVersion
        {
            get => _defaultVersion;
            set => this.RaiseAndSetIfChanged(ref _defaultVersion, value);
        }

        /// <summary>
        ///     Gets or sets flag that determines if current default version can be changed.
        /// </summary>
        [Reactive]
        public bool DefaultVersionEnabled
        {
            get => _defaultVersionEnabled;
            set => this.RaiseAndSetIfChanged(ref _defaultVersionEnabled, value);
        }

        [Reactive]
        public bool WindowMode
        {
            get => _windowMode;
            set => this.RaiseAndSetIfChanged(ref _windowMode, value);
        }

        [Reactive]
        public bool OpenGlMode
        {
            get => _openGlMode;
            set => this.RaiseAndSetIfChanged(ref _openGlMode, value);
        }
        [Reactive]
        public bool DevMode
        {
            get => _devMode;
            set => this.RaiseAndSetIfChanged(ref _devMode, value);
        }
        [Reactive]
        public bool MapLimitBypass
        {
            get => _mapLimitBypas;
            set => this.RaiseAndSetIfChanged(ref _mapLimitBypas, value);
        }
        [Reactive]
        public bool FastMenu
        {
            get => _fastMenu;
            set => this.RaiseAndSetIfChanged(ref _fastMenu, value);
        }

        public GameLauncherConfigurationViewModel(GameLauncherConfigurationModel gameLauncherConfigurationModel)
        {
            WindowMode = gameLauncherConfigurationModel.WindowMode;
            OpenGlMode = gameLauncherConfigurationModel.OpenGlMode;
            DevMode = gameLauncherConfigurationModel.DevMode;
            MapLimitBypass = gameLauncherConfigurationModel.MapLimitBypass;
            FastMenu = gameLauncherConfigurationModel.FastMenu;

            VersionConfigurations = new ObservableCollection<GameVersionConfigurationViewModel>();
            EnabledVersions = new ObservableCollection<string>();

            EnforcePropertyChanged(nameof(EnabledVersions));
            // The handler is attached before the loop below fills the list, so each initial Add
            // updates DefaultVersionEnabled. If no version qualifies, no Add fires and the flag
            // keeps its default of false.
            EnabledVersions.CollectionChanged += (sender, args) =>
            {
                // check if will be possible to change version
                DefaultVersionEnabled = EnabledVersions.Count > 0;
            };

            foreach (KeyValuePair<string, GameLauncher.Models.IVersion> version in App.Current.GameLauncherService
                .Versions)
            {
                GameVersionConfigurationViewModel vm;
                // A version with no saved entry gets a fresh default model, so every known version
                // gets a view model.
                if (gameLauncherConfigurationModel.VersionsConfig.ContainsKey(version.Key))
                {
                    vm = new GameVersionConfigurationViewModel(version.Key,
                        gameLauncherConfigurationModel.VersionsConfig[version.Key]);
                }
                else
                {
                    vm = new GameVersionConfigurationViewModel(version.Key, new GameVersionConfigurationModel());
                }

                // Subscribing here routes every later property change of this version, including
                // its ErrorString, into the shared handler.
                vm.PropertyChanged += GameVersion_PropertyChanged;
                VersionConfigurations.Add(vm);
                // Custom versions are excluded even when patched, which matches the rule the
                // change handler applies.
                if (vm.IsPatchEnabled && !version.Value.Custom)
                {
                    EnabledVersions.Add(version.Key);
                }

                // The saved default is copied as is, without checking it against EnabledVersions.
                // If the service lists no versions, this line never runs and DefaultVersion stays
                // null.
                DefaultVersion = gameLauncherConfigurationModel.DefaultVersion;
            }
        }

        private void GameVersion_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler runs for any property of any version. Only IsPatchEnabled changes touch
            // the enabled list, but every change refreshes the error summary.
            GameVersionConfigurationViewModel configurationViewModel = sender as GameVersionConfigurationViewModel;
            // Toggling is inferred from membership: a version missing from the list is added and
            // one already in it is removed. Custom versions are left out, as when loading, so they
            // never join the list.
            if (e.PropertyName == nameof(GameVersionConfigurationViewModel.IsPatchEnabled) && !configurationViewModel.IsCustomVersion)
            {
                if (!EnabledVersions.Contains(configurationViewModel.Version))
                {
                    EnabledVersions.Add(configurationViewModel.Version);
                    // The first version enabled while no default is set becomes the default.
                    if (string.IsNullOrEmpty(DefaultVersion))
                    {
                        DefaultVersion = configurationViewModel.Version;
                    }
                }
                else
                {
                    EnabledVersions.Remove(configurationViewModel.Version);
                    if (configurationViewModel.Version.Equals(DefaultVersion))
                    {
                        // For example, with EnabledVersions ["a", "b"] and default "a", disabling
                        // "a" leaves ["b"] and the default becomes "b". Disabling the last version
                        // instead sets the default to an empty string.
                        DefaultVersion = EnabledVersions.Count == 0 ? "" : EnabledVersions[0];
                    }
                }
            }

            // The summary is recomputed here so that an error appearing or clearing on any single
            // version shows up at this level.
            UpdateErrorString();
        }

        /// <summary>
        /// Sets ErrorString to the localized version-error label when at least one version reports
        /// a non-empty error, and to null otherwise.
        /// </summary>
        private void UpdateErrorString()
        {
            if (VersionConfigurations.Any(v => !string.IsNullOrEmpty(v.ErrorString)))
            {
                ErrorString = Lang.GameLauncherConfigurationVersionErrorLablel;
            }
            else
            {
                ErrorString = null;
            }
        }

        /// <summary>
        /// Returns the model as an object for IConfigurationHolder, so callers cast it to
        /// GameLauncherConfigurationModel.
        /// </summary>
        public object BuildConfiguration()
        {
            // While any version reports an error, building fails with InvalidSettingsException
            // carrying the summary text.
            if (!string.IsNullOrEmpty(ErrorString))
            {
                throw new InvalidSettingsException(ErrorString);
            }

            Dictionary<string, GameVersionConfigurationModel> config = new Dictionary<string, GameVersionConfigurationModel>();
            foreach (GameVersionConfigurationViewModel versionConfig in VersionConfigurations)
            {
                // Each version builds its own model, which is stored under its version key.
                config.Add(versionConfig.Version, (GameVersionConfigurationModel)versionConfig.BuildConfiguration());
            }

            return new GameLauncherConfigurationModel
            {
                DefaultVersion = DefaultVersion ?? "",
                WindowMode = WindowMode,
                OpenGlMode = OpenGlMode,
                DevMode = DevMode,
                VersionsConfig = config,
                MapLimitBypass = MapLimitBypass,
                FastMenu = FastMenu
            };
        }
    }
}
