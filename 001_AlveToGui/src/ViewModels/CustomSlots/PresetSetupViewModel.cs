/*
 * Edits one custom-slot preset, converting to and from a PresetModel. It covers the name, default
 * value, enable and priority flags, slot template text, conditions and variable sources. After
 * construction, every deep property change reruns UpdateErrorString, which checks the name and
 * each source's prefix and stops at the first problem. BuildConfiguration always rejects an empty
 * name, but rejects a validation error only when the preset is enabled. Commands add or remove
 * conditions and sources and open a modal editor for a source. Another command opens a non-modal
 * debugger built from this preset, which is disposed when its window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Connector.Models.Enums;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Properties.Langs;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using AlveTo.Gui.Windows;

namespace AlveTo.Gui.ViewModels.CustomSlots {
    internal class PresetSetupViewModel : DeepPropertyChangedNotifier, IConfigurationHolder, IErrorHolder {
        [Reactive]
        [DeepIgnoreUpdate]
        public string ErrorString { get; set; }

        [Reactive] public bool IsEnabled { get; set; }

        [Reactive] public bool ServerPriority { get; set; }
        [Reactive] public string Name { get; set; }

        [Reactive] public string DefaultValue { get; set; }

        [Reactive]
        [DeepIgnoreUpdate]
        public string PreviewText { get; set; }

        [Reactive]
        public SlotsTemplateViewModel SlotsTemplate { get; set; }

        public ObservableCollection<VariableSourceViewModel> CustomSources { get; }

        public ICommand CreateConditionCommand { get; }

        public ICommand DeleteConditionCommand { get; }

        public ICommand DeleteSourceCommand { get; }

        public ICommand CreateWebSourceCommand { get; }

        public ICommand CreateConditionSourceCommand { get; }

        public ICommand ShowSourceSettingsCommand { get; }

        /// <summary>
        /// Holds the per-slot template texts; empty strings are saved as null by
        /// BuildConfiguration.
        /// </summary>
        public class SlotsTemplateViewModel : DeepPropertyChangedNotifier {
            [Reactive] public string DownloadCounter { get; set; }
            [Reactive] public string Nickname { get; set; }

            [Reactive] public string Race { get; set; }

            [Reactive] public string Team { get; set; }

            [Reactive] public string Handicap { get; set; }

            public SlotsTemplateViewModel() { }

            public SlotsTemplateViewModel(SlotsTemplateModel template) {
                DownloadCounter = template.DownloadCounter;
                Nickname = template.Nickname;
                Race = template.Race;
                Team = template.Team;
                Handicap = template.Handicap;
            }
        }

        public ObservableCollection<SimpleConditionOperationViewModel> Conditions { get; }

        public ICommand OpenDebuggerCommand { get; }

        /// <summary>
        /// Sets defaults for a new preset. The PresetModel constructor runs this first and then
        /// overwrites the fields.
        /// </summary>
        public PresetSetupViewModel() {
            PreviewText = "";
            DefaultValue = "|cFFFF0000X";
            Name = Lang.CustomSlotsConfigurationNewPreset;
            Conditions = new ObservableCollection<SimpleConditionOperationViewModel>();
            CustomSources = new ObservableCollection<VariableSourceViewModel>();
            EnforcePropertyChanged("CustomSources");
            EnforcePropertyChanged("Conditions");
            CreateConditionCommand = new ActionDelegateCommand(CreateConditionAction);
            DeleteConditionCommand = new ActionDelegateCommand<SimpleConditionOperationViewModel>(DeleteConditionAction);
            DeleteSourceCommand = new ActionDelegateCommand<VariableSourceViewModel>(DeleteSourceAction);
            CreateWebSourceCommand = new ActionDelegateCommand(CreateWebSourceAction);
            ShowSourceSettingsCommand =
                new ActionDelegateCommand<VariableSourceViewModel>(ShowSourceSettingsAction);
            OpenDebuggerCommand = new ActionDelegateCommand(OpenDebuggerAction);
            CreateConditionSourceCommand = new ActionDelegateCommand(CreateConditionSourceAction);
            SlotsTemplate = new SlotsTemplateViewModel();

            // Attached last, so the assignments above run without validation. The PresetModel
            // constructor's assignments, which come after, run it.
            DeepPropertyChanged += (sender, args) => {
                UpdateErrorString();
            };
        }

        public PresetSetupViewModel(PresetModel preset) : this() {
            IsEnabled = preset.IsEnabled;
            ServerPriority = preset.IsServerPriority;
            DefaultValue = preset.DefaultValue;
            Name = preset.Name;
            preset.Conditions.ForEach(i => {
                Conditions.Add(new SimpleConditionOperationViewModel(i));
            });
            // Only web and condition source models are loaded; any other source type is dropped.
            preset.VariableSources.ForEach(i => {
                switch (i) {
                    case WebVariableSourceModel webSource:
                        CustomSources.Add(new WebVariableSourceViewModel(webSource));
                        break;
                    case ConditionVariableSourceModel conditionSource:
                        CustomSources.Add(new ConditionVariableSourceViewModel(conditionSource));
                        break;
                }
            });
            // Replaces the empty template created by the parameterless constructor.
            SlotsTemplate = new SlotsTemplateViewModel(preset.SlotsTemplate);
        }

        private void CreateConditionAction() {
            Conditions.Add(new SimpleConditionOperationViewModel {
                Operation = ConditionResolver.Operations.Equal,
                Value = "",
                VariableName = "",
            });
        }

        /// <summary>
        /// Order matters: an empty name throws even for a disabled preset. A validation error
        /// throws only when IsEnabled, so a disabled preset with duplicate prefixes still builds.
        /// </summary>
        public object BuildConfiguration() {
            if (string.IsNullOrEmpty(Name)) {
                throw new InvalidSettingsException("Имя конфига не может быть пустым");
            }

            if (IsEnabled && !string.IsNullOrEmpty(ErrorString)) {
                throw new InvalidSettingsException(ErrorString);
            }

            var conditions = new List<SimpleConditionModel>();
            var variableSources = new List<IVariableSource>();
            foreach (var viewModel in Conditions) {
                conditions.Add((SimpleConditionModel)viewModel.BuildConfiguration());
            }

            foreach (var source in CustomSources) {
                variableSources.Add((IVariableSource)source.BuildConfiguration());
            }

            // A null DefaultValue is saved as "". Each template field maps "" to null and passes
            // other values, including null, through unchanged.
            return new PresetModel {
                DefaultValue = DefaultValue ?? "",
                IsEnabled = IsEnabled,
                IsServerPriority = ServerPriority,
                Name = Name,
                SlotsTemplate = new SlotsTemplateModel {
                    DownloadCounter = SlotsTemplate.DownloadCounter == "" ? null : SlotsTemplate.DownloadCounter,
                    Nickname = SlotsTemplate.Nickname == "" ? null : SlotsTemplate.Nickname,
                    Race = SlotsTemplate.Race == "" ? null : SlotsTemplate.Race,
                    Team = SlotsTemplate.Team == "" ? null : SlotsTemplate.Team,
                    Handicap = SlotsTemplate.Handicap == "" ? null : SlotsTemplate.Handicap
                },
                Conditions = conditions,
                VariableSources = variableSources,
            };
        }

        /// <summary>
        /// Each source is checked for a duplicate prefix, then an empty prefix, then a pattern
        /// mismatch, then its own error. Only the first failure is reported. For example, with
        /// prefixes A, B, A, the third source reports A as duplicated. An empty prefix returns
        /// before being recorded, so it never counts as a duplicate.
        /// </summary>
        private void UpdateErrorString() {
            if (string.IsNullOrEmpty(Name.Trim())) {
                ErrorString = "Имя конфига не может быть пустым";
                return;
            }

            var existingPrefixes = new HashSet<string>();

            foreach (VariableSourceViewModel source in CustomSources) {
                if (existingPrefixes.Contains(source.Prefix)) {
                    ErrorString = "Префикс источника " + source.Prefix + " используется более одного раза";
                    return;
                }

                if (string.IsNullOrEmpty(source.Prefix)) {
                    ErrorString = "У одного или нескольких источников переменных не заполнен префикс";
                    return;
                }

                // Allows only ASCII letters, digits and underscore; the empty match allowed by *
                // is already caught above.
                var regex = new System.Text.RegularExpressions.Regex("^[a-zA-Z_0-9]*$");
                if (!regex.IsMatch(source.Prefix)) {
                    ErrorString = "Некорректное название для префикса " + source.Prefix;
                    return;
                }

                if (source is IErrorHolder errorHolder && !string.IsNullOrEmpty(errorHolder.ErrorString)) {
                    ErrorString = "Источник переменных с префиксом " + source.Prefix + " заполнен не корректно";
                    return;
                }

                existingPrefixes.Add(source.Prefix);
            }

            // Clearing to null lets BuildConfiguration pass for an enabled preset.
            ErrorString = null;
        }

        private void DeleteConditionAction(SimpleConditionOperationViewModel condition) {
            Conditions.Remove(condition);
        }

        private void DeleteSourceAction(VariableSourceViewModel source) {
            CustomSources.Remove(source);
        }

        /// <summary>
        /// The blank source stays in the list even if the dialog is closed unfilled; its empty
        /// prefix is then reported by validation.
        /// </summary>
        private void CreateWebSourceAction() {
            var webSource = new WebVariableSourceViewModel {
                Prefix = "",
                Url = "",
            };
            CustomSources.Add(webSource);
            ShowSourceSettingsAction(webSource);
        }

        private void CreateConditionSourceAction() {
            var conditionSource = new ConditionVariableSourceViewModel();
            CustomSources.Add(conditionSource);
            ShowSourceSettingsAction(conditionSource);
        }

        /// <summary>
        /// ShowDialog blocks until the editor closes, and edits land directly in the source through
        /// the data context.
        /// </summary>
        private void ShowSourceSettingsAction(VariableSourceViewModel source) {
            var window = new VariableSourceEditorWindow {
                DataContext = source
            };

            window.ShowDialog();
        }

        /// <summary>
        /// The debugger reads DefaultValue and CustomSources once at construction, so later edits
        /// appear only after reopening it. The Closed handler disposes it so its processor is
        /// released.
        /// </summary>
        private void OpenDebuggerAction() {
            var window = new CustomSlotsDebuggerWindow();
            window.DataContext = new DebuggerViewModel(this);
            window.Closed += (sender, args) => {
                (window.DataContext as IDisposable)?.Dispose();
            };
            window.Show();
        }
    }
}
