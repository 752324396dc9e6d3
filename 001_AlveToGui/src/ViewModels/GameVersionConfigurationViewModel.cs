using System;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Properties.Langs;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Edits one game version's settings and checks its path. Custom versions are never
    /// path-checked.
    /// </summary>
    internal class GameVersionConfigurationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder
    {
        private readonly string _version;

        [Reactive]
        public bool IsPatchEnabled { get; set; }

        [Reactive]
        public string Path { get; set; }

        [ObservableAsProperty]
        public string ErrorString { get; }

        public string Version => _version;

        public bool IsCustomVersion { get; }

        public bool ElevationRun { get; }

        public string ExecutableFile { get; }

        public SelectWarcraftFileCommand SelectWarcraftFileCommand { get; }

        public ICommand CreateShortcutCommand { get; }

        public GameVersionConfigurationViewModel(string version, GameVersionConfigurationModel gameVersionConfiguration)
        {
            // The version name also keys the launcher's Versions table and is the shortcut label.
            _version = version;

            IsPatchEnabled = gameVersionConfiguration.IsEnabled;
            Path = gameVersionConfiguration.Path;

            // A version unknown to the launcher keeps the defaults: not custom, no executable
            // file, no elevation.
            if (App.Current.GameLauncherService.Versions.TryGetValue(version, out var currentVerion))
            {
                IsCustomVersion = currentVerion.Custom;
                ExecutableFile = currentVerion.ExecutableFile;
                ElevationRun = currentVerion.Elevation;
            }

            SelectWarcraftFileCommand = new SelectWarcraftFileCommand(this);
            CreateShortcutCommand = new ActionDelegateCommand<String>(CreateShortcutAction);

            // Gives an error only for a non-custom version with the patch on whose Path is not an
            // existing file. An empty or null Path counts as missing.
            this.WhenAnyValue(x => x.IsCustomVersion, x => x.Path, x => x.IsPatchEnabled)
                .Select(v =>
                {
                    if (!v.Item1 && v.Item3)
                    {
                        if (System.IO.File.Exists(v.Item2))
                        {
                            return null;
                        }
                        return Lang.GameVersionConfigurationPathErrorLable;
                    }
                    return null;
                })
                .ToPropertyEx(this, x => x.ErrorString);
        }

        private void CreateShortcutAction(string version)
        {
            // The created COM object is used late-bound, as the WshShell interface, to build a .lnk file.
            dynamic wScriptShell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            // The same version always maps to the same desktop file name.
            string DesktopPath = wScriptShell.SpecialFolders["Desktop"] + $"\\Launch Warcraft III {version}.lnk";
            var wScriptShortcut = wScriptShell.CreateShortcut(DesktopPath);
            // The program's own exe: on .NET the entry assembly's Location is its .dll.
            wScriptShortcut.TargetPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // The version is URI-escaped and the whole argument quoted, so "1.26 a" becomes
            // "…launchgame?version=1.26%20a".
            wScriptShortcut.Arguments = $"\"{RegisterProtocolService.Protocol}://launchgame?version=" + Uri.EscapeDataString(version) + "\"";
            wScriptShortcut.Save();
        }

        public object BuildConfiguration()
        {
            // Refuses to build while the path error is shown, so a bad path is never saved.
            if (!String.IsNullOrEmpty(ErrorString))
            {
                throw new InvalidSettingsException(ErrorString);
            }

            return new GameVersionConfigurationModel
            {
                IsEnabled = IsPatchEnabled,
                Path = Path
            };
        }
    }
}
