/*
 * Lets the user try out custom-slot variable substitution: text typed into TestValue is passed
 * through a variable processor's ReplaceVariables, and the result is exposed as ProcessedValue.
 * One constructor attaches to an existing processor. The other builds a debugger processor from a
 * preset: it adds web resolvers, loads saved core variables and emits a Joined event for player 1.
 * The processor's Updated event rebuilds the Variables list on the UI thread. Core variables
 * edited in the view are pushed to the processor only when it is a DebuggerVariableProcessor.
 * Dispose must run so the processor drops its event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Connector.Features;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Gui.Commands;
using static AlveTo.Gui.Services.CustomSlotsService;
using AlveTo.Gui.Windows;

namespace AlveTo.Gui.ViewModels.CustomSlots {
    internal class DebuggerViewModel : ReactiveObject, IDisposable {
        private AbstractVariableProcessor _abstractVariableProcessor;
        /// <summary>
        /// True only for the processor-taking constructor: that processor is the live connection's,
        /// so Dispose leaves it alone and disposes only the processor this view model created.
        /// </summary>
        private bool _external;

        /// <summary>
        /// Editable name/value row for the core-variables grid, raising change notifications
        /// through [Reactive].
        /// </summary>
        public class CoreVariable : ReactiveObject {
            [Reactive] public string Name { get; set; }

            [Reactive] public string Value { get; set; }

            public CoreVariable() { }

            public CoreVariable(string name, string value) {
                Name = name;
                Value = value;
            }
        }

        [Reactive] public string TestValue { get; set; }

        private readonly ObservableAsPropertyHelper<string> _processedValue;
        public string ProcessedValue => _processedValue?.Value;

        /// <summary>
        /// UpdateCoreVariables only acts on a DebuggerVariableProcessor, so for any other processor
        /// the core-variable editor has no effect and is shown read-only.
        /// </summary>
        public bool IsReadOnly => !(_abstractVariableProcessor is DebuggerVariableProcessor);

        public ObservableCollection<CoreVariable> CoreVariables { get; }

        public ObservableCollection<KeyValuePair<string, string>> Variables { get; }

        public ICommand UpdateCoreVariablesCommand { get; }

        public ICommand CreateCoreVariableCommand { get; }

        public ICommand DeleteCoreVariableCommand { get; }

        public ICommand SaveVariablesCommand { get; }

        public ICommand DumpResolversToClipboardCommand { get; }

        /// <summary>
        /// Player whose variables are listed and used in substitution; both constructors start it
        /// at 1.
        /// </summary>
        [Reactive] public byte FromPlayerId { get; set; }

        public DebuggerViewModel(AbstractVariableProcessor abstractVariableProcessor) {
            _abstractVariableProcessor = abstractVariableProcessor;
            _external = true;

            _abstractVariableProcessor.PlayerStateChanged += VariableProcessor_PlayerStateChanged;
            _abstractVariableProcessor.Updated += VariableProcessor_Updated;

            FromPlayerId = 1;

            // Snapshot at construction time; later changes arrive through
            // VariableProcessor_Updated.
            Variables = new ObservableCollection<KeyValuePair<string, string>>(_abstractVariableProcessor.GetPlayerVariables(
                FromPlayerId));
            CoreVariables = new ObservableCollection<CoreVariable>();

            // Recomputes when either the text or the player changes; Item1 is TestValue and Item2
            // is FromPlayerId, hence the swapped argument order.
            _processedValue = this.WhenAnyValue(vm => vm.TestValue, vm => vm.FromPlayerId)
                .Select(t => _abstractVariableProcessor.ReplaceVariables(t.Item2, t.Item1))
                .ToProperty(this, x => x.ProcessedValue);

            UpdateCoreVariablesCommand = new ActionDelegateCommand(UpdateCoreVariables);
            CreateCoreVariableCommand = new ActionDelegateCommand(CreateCoreVariable);
            DeleteCoreVariableCommand = new ActionDelegateCommand<CoreVariable>(DeleteCoreVariable);
            SaveVariablesCommand = new ActionDelegateCommand(SaveVariables);
        }

        public DebuggerViewModel(PresetSetupViewModel presetSetup) {
            _external = false;
            if (App.Current.CustomSlotsService.CreateDebuggerInstance(presetSetup.DefaultValue) is var processor) {
                _abstractVariableProcessor = processor;
                _abstractVariableProcessor.PlayerStateChanged += VariableProcessor_PlayerStateChanged;
                _abstractVariableProcessor.Updated += VariableProcessor_Updated;

                // Shared by SetResolvers and the clipboard-dump command below, which captures this
                // same list.
                var resolvers = new List<ISlotVariablesResolver>();
                if (presetSetup.CustomSources != null) {
                    foreach (var source in presetSetup.CustomSources) {
                        // Only Web sources become resolvers here; sources of any other type are
                        // skipped for the debugger.
                        if (source.Type == VariableResolversEnum.Web) {
                            SocksOptions socksOptions = null;
                            // SOCKS settings are read when the debugger opens; with the option
                            // off, socksOptions stays null.
                            if (App.Current.SettingsService.GeneralConfigurationModel.HttpViaSocks) {
                                socksOptions = new SocksOptions {
                                    HttpRequestsViaSocks = true,
                                    SocksHost = App.Current.SettingsService.GeneralConfigurationModel.SocksHost,
                                    SocksPort = App.Current.SettingsService.GeneralConfigurationModel.SocksPort,
                                };
                            }
                            
                            // The cast assumes every Web-typed source is a
                            // WebVariableSourceViewModel, which holds the Url.
                            resolvers.Add(
                                new WebVariableResolver(_abstractVariableProcessor, processor.CoreResolver, null) {
                                    Prefix = source.Prefix, SourceUrl = ((WebVariableSourceViewModel)source).Url, SocksOptions = socksOptions
                                }
                            );
                        }
                    }
                }

                // Only TestValue changes trigger this; FromPlayerId is read at evaluation time, so
                // changing the player alone does not refresh ProcessedValue.
                _processedValue = this.WhenValueChanged(vm => vm.TestValue)
                    .Select(t => _abstractVariableProcessor.ReplaceVariables(FromPlayerId, t))
                    .ToProperty(this, x => x.ProcessedValue);

                FromPlayerId = 1;

                Variables = new ObservableCollection<KeyValuePair<string, string>>(processor.GetPlayerVariables(
                    FromPlayerId));
                CoreVariables = new ObservableCollection<CoreVariable>();
                // Saved core variables are loaded only when an application instance exists;
                // otherwise the list starts empty.
                if (App.Current != null) {
                    foreach (var variable in App.Current.SettingsService.VariableDebuggerCoreVariables) {
                        CoreVariables.Add(new CoreVariable {
                            Name = variable.Key,
                            Value = variable.Value
                        });
                    }
                }

                // Pushes the loaded core variables into the processor before resolvers are set and
                // the Joined event is emitted.
                UpdateCoreVariables();

                UpdateCoreVariablesCommand = new ActionDelegateCommand(UpdateCoreVariables);
                CreateCoreVariableCommand = new ActionDelegateCommand(CreateCoreVariable);
                DeleteCoreVariableCommand = new ActionDelegateCommand<CoreVariable>(DeleteCoreVariable);
                SaveVariablesCommand = new ActionDelegateCommand(SaveVariables);
                // Writes one "Prefix = base64" line for each resolver that implements
                // IBinaryStructure. For example, a resolver with prefix W yields a line starting
                // "W = ". Resolvers that do not implement it are left out.
                DumpResolversToClipboardCommand = new ActionDelegateCommand(() => {
                    var sb = new StringBuilder();
                    resolvers.ForEach(i => {
                        if (i is IBinaryStructure structure) {
                            sb.Append(i.Prefix);
                            sb.Append(" = ");
                            sb.Append(Convert.ToBase64String(structure.Assembly()));
                            sb.AppendLine();
                        }
                    });
                    Clipboard.SetText(sb.ToString());
                });
                processor.SetResolvers(resolvers.ToArray());
                // Runs after SetResolvers, so the Joined event is emitted with the resolvers
                // already in place.
                processor.EmitPlayerEvent(FromPlayerId, PlayerStateType.Joined);
                // Assigned last, after the Joined event has been emitted.
                processor.DefaultValue = presetSetup.DefaultValue;
            }
        }

        private void CreateCoreVariable() {
            CoreVariables.Add(new CoreVariable("", ""));
        }

        private void DeleteCoreVariable(CoreVariable variable) {
            CoreVariables.Remove(variable);
        }

        /// <summary>
        /// Replaces the stored dictionary wholesale, so deleted rows disappear from settings. With
        /// duplicate names, the later row's value wins.
        /// </summary>
        private void SaveVariables() {
            App.Current.SettingsService.VariableDebuggerCoreVariables = new Dictionary<string, string>();
            foreach (var variable in CoreVariables) {
                App.Current.SettingsService.VariableDebuggerCoreVariables[variable.Name] = variable.Value;
            }

            App.Current.UpdateSettings();
        }

        /// <summary>
        /// Ignores which resolver and player raised the event and always reloads FromPlayerId's
        /// variables. Dispatcher.Invoke runs the rebuild on the UI thread and blocks the caller
        /// until it finishes.
        /// </summary>
        private void VariableProcessor_Updated(ISlotVariablesResolver sender, byte playerId) {
            App.Current.Dispatcher.Invoke(() => {
                Variables.Clear();
                foreach (var keyValuePair in _abstractVariableProcessor.GetPlayerVariables(FromPlayerId)) {
                    Variables.Add(keyValuePair);
                }
            });
        }

        /// <summary>
        /// Subscribed and unsubscribed together with Updated; it takes no action on the event.
        /// </summary>
        private void VariableProcessor_PlayerStateChanged(byte playerId, PlayerStateType state) {
        }

        /// <summary>
        /// Rebuilds the full dictionary from the grid on each call, with duplicate names resolved
        /// to the last row. It does nothing when the processor is not a DebuggerVariableProcessor.
        /// </summary>
        private void UpdateCoreVariables() {
            if (_abstractVariableProcessor is DebuggerVariableProcessor debuggerVariableProcessor) {
                var coreVariables = new Dictionary<string, string>();

                foreach (var variable in CoreVariables) {
                    coreVariables[variable.Name] = variable.Value;
                }

                debuggerVariableProcessor.SetCoreVariables(coreVariables);
            }
        }

        /// <summary>
        /// Unsubscribing lets the processor stop calling into this view model after the window
        /// closes.
        /// </summary>
        public void Dispose() {
            _abstractVariableProcessor.PlayerStateChanged -= VariableProcessor_PlayerStateChanged;
            _abstractVariableProcessor.Updated -= VariableProcessor_Updated;

            if (!_external) {
                (_abstractVariableProcessor as IDisposable)?.Dispose();
            }
        }
    }
}
