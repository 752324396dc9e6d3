using System.IO;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Lang = AlveTo.Gui.Properties.Langs.Lang;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Settings for one game version: whether the patch is enabled and the path to the game's
    /// executable.
    /// </summary>
    internal class GameVersionConfigurationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder
    {
        private readonly string _version;
        private bool _isPatchEnabled;
        private string _path;
        private ObservableAsPropertyHelper<string> _errorString;

        [Reactive]
        public bool IsPatchEnabled
        {
            get => _isPatchEnabled;
            set => this.RaiseAndSetIfChanged(ref _isPatchEnabled, value);
        }

        [Reactive]
        public string Path
        {
            get => _path;
            set => this.RaiseAndSetIfChanged(ref _path, value);
        }

        [ObservableAsProperty]
        public string ErrorString => _errorString?.Value;

        public string Version => _version;

        public bool IsCustomVersion { get; }

        public bool ElevationRun { get; }

        public string ExecutableFile { get; }

        public SelectWarcraftFileCommand SelectWarcraftFileCommand { get; }

        public GameVersionConfigurationViewModel(string version, GameVersionConfigurationModel gameVersionConfiguration)
        {
            _version = version;
            IsPatchEnabled = gameVersionConfiguration.IsEnabled;
            Path = gameVersionConfiguration.Path;

            // Leaves IsCustomVersion false and ExecutableFile null when the launcher service
            // doesn't know this version.
            if (App.Current.GameLauncherService.Versions.TryGetValue(version, out GameLauncher.Models.IVersion v))
            {
                IsCustomVersion = v.Custom;
                ExecutableFile = v.ExecutableFile;
                ElevationRun = v.Elevation;
            }

            SelectWarcraftFileCommand = new SelectWarcraftFileCommand(this);

            // Only an enabled non-custom version needs an existing file. For example, an enabled
            // version whose path points to a missing file gets the path error, and disabling it
            // clears the error.
            this.WhenAnyValue(x => x.IsCustomVersion, x => x.Path, x => x.IsPatchEnabled,
                    (isCustomVersion, path, isPatchEnabled) =>
                    {
                        if (!isCustomVersion && isPatchEnabled)
                        {
                            // File.Exists returns false for a null or empty path, so an unset path
                            // counts as an error.
                            if (File.Exists(path))
                            {
                                return null;
                            }

                            return Lang.GameVersionConfigurationPathErrorLable;
                        }

                        return null;
                    })
                .ToPropertyEx(this, x => x.ErrorString);
        }

        public object BuildConfiguration()
        {
            // Callers must handle InvalidSettingsException while ErrorString is set.
            if (!string.IsNullOrEmpty(ErrorString))
            {
                throw new InvalidSettingsException(ErrorString);
            }

            return new GameVersionConfigurationModel
            {
                IsEnabled = IsPatchEnabled, Path = Path
            };
        }
    }
}
