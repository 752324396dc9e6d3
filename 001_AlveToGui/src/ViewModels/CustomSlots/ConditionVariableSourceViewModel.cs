/*
 * Edits a set of named condition variables that share a prefix, and turns them back into a
 * ConditionVariableSourceModel. The variables live in an observable collection. Adding or removing
 * one refreshes Description, and each deep property change checks the names again and sets
 * ErrorString. The commands add a default variable or remove a given one. BuildConfiguration maps
 * each variable name to the configuration its condition builds.
 */
using AlveTo.Connector.Features;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using AlveTo.Gui.Windows;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace AlveTo.Gui.ViewModels.CustomSlots
{
    class ConditionVariableSourceViewModel : VariableSourceViewModel, IErrorHolder
    {
        [Reactive] public string ErrorString { get; set; }

        public override Connector.Features.CustomSlotDataVariableResolver.VariableResolversEnum Type => Connector.Features.CustomSlotDataVariableResolver.VariableResolversEnum.Condition;
        public ObservableCollection<ConditionVariable> ConditionVariables { get; }
        
        public ICommand CreateVariableCommand { get; }
        public ICommand DeleteVariableCommand { get; }
        [Reactive] public string Description { get; set; }

        public ConditionVariableSourceViewModel() : base()
        {
            ConditionVariables = new ObservableCollection<ConditionVariable>();
            EnforcePropertyChanged(nameof(ConditionVariables));

            Prefix = "";

            CreateVariableCommand = new ActionDelegateCommand(CreateVariableAction);
            DeleteVariableCommand = new ActionDelegateCommand<ConditionVariable>(DeleteVariableAction);

            // Description depends only on the count, so it is refreshed on collection changes and
            // not on property edits.
            ConditionVariables.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) =>
            {
                UpdateDescription();
            };

            UpdateDescription();
            // ErrorString is worked out again from scratch on every DeepPropertyChanged event. It
            // is never updated piece by piece.
            DeepPropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
            {
                UpdateErrorString();
            };
        }

        public ConditionVariableSourceViewModel(ConditionVariableSourceModel conditionSource) : this()
        {
            Prefix = conditionSource.Prefix;
            // Only entries whose value is an EnumConditionModel are loaded. Any other condition
            // type is dropped without notice, so it is missing from the next BuildConfiguration.
            foreach (var conditionVariable in conditionSource.Variables)
            {
                if (conditionVariable.Value is EnumConditionModel enumModel)
                {
                    ConditionVariables.Add(new ConditionVariable(conditionVariable.Key, new EnumConditionVariableViewModel(enumModel)));
                }
                else
                {
                    continue;
                }
            }
        }

        private void CreateVariableAction()
        {
            // Each new variable is named NEW_VAR, so adding two without renaming either one gives
            // a duplicate-name error.
            ConditionVariables.Add(new ConditionVariable());
        }

        private void DeleteVariableAction(ConditionVariable variable)
        {
            ConditionVariables.Remove(variable);
        }

        private void UpdateDescription()
        {
            Description = string.Format(Properties.Langs.Lang.ConditionVariableSourceDescription, ConditionVariables.Count);
        }

        private void UpdateErrorString()
        {
            // Reports only the first problem found, in collection order. For each entry it checks
            // for a duplicate before checking the name pattern. ErrorString becomes null only when
            // every name passes.
            HashSet<string> uniqueCheck = new HashSet<string>();
            foreach(ConditionVariable conditionVariable in ConditionVariables)
            {
                // The setter has already uppercased and trimmed every name, so "foo" and " FOO "
                // both become FOO and collide here.
                if (uniqueCheck.Contains(conditionVariable.Name))
                {
                    ErrorString = string.Format(Properties.Langs.Lang.ConditionVariableSourceVariableDuplicateError, conditionVariable.Name);
                    return;
                }

                // Only letters, digits and underscores pass, so MY-VAR fails. The pattern would
                // also match an empty name, but that case never arises because the setter replaces
                // empty names with EMPTY.
                Regex checker = new Regex("^[a-zA-Z_0-9]*$");
                if (!checker.IsMatch(conditionVariable.Name))
                {
                    ErrorString = string.Format(Properties.Langs.Lang.ConditionVariableSourceVariableNameError, conditionVariable.Name);
                    return;
                }
                
                uniqueCheck.Add(conditionVariable.Name);
            }
            ErrorString = null;
        }

        public override object BuildConfiguration()
        {
            Dictionary<string, ICondition> variables = new Dictionary<string, ICondition>();
            foreach (var variable in ConditionVariables)
            {
                // Dictionary.Add throws ArgumentException on a repeated name. The cast requires
                // each condition to build an ICondition.
                variables.Add(variable.Name, (ICondition)variable.Condition.BuildConfiguration());
            }
            return new ConditionVariableSourceModel()
            {
                Prefix = Prefix,
                Variables = variables
            };
        }

        public class ConditionVariable : DeepPropertyChangedNotifier
        {
            private string _name;
            /// <summary>
            /// Uppercases first, then trims, and maps empty or whitespace-only input to EMPTY. For
            /// example, " ab " becomes AB and "  " becomes EMPTY.
            /// </summary>
            public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, string.IsNullOrEmpty(value.ToUpper().Trim()) ? "EMPTY" : value.ToUpper().Trim()); }
            [Reactive] public IConditionVariable Condition { get; set; }

            public ConditionVariable(string name, IConditionVariable condition) : base()
            {
                Name = name;
                Condition = condition;
            }

            public ConditionVariable() : base()
            {
                Name = "NEW_VAR";
                Condition = new EnumConditionVariableViewModel();
            }
        }

        /// <summary>
        /// Contract for a condition editor. Besides building its configuration, it reports which
        /// ConditionType it produces.
        /// </summary>
        public interface IConditionVariable : IConfigurationHolder
        {
            Connector.Features.CustomSlotDataVariableResolver.ConditionResolver.ConditionType Type { get; }
        }
    }
}
