/*
 * Edits an ordered list of condition-to-value rows plus a default value for an enum-type condition
 * variable, and converts between those rows and an EnumConditionModel. The model constructor turns
 * each stored pair into a row, and BuildConfiguration turns the rows back into pairs in the same
 * order. Four commands, set up in the parameterless constructor, add a blank row, remove one, or
 * shift one a single place up or down. All of them act on the shared ConditionValues collection.
 */
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Settings;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;

namespace AlveTo.Gui.ViewModels.CustomSlots
{
    public class EnumConditionVariableViewModel : DeepPropertyChangedNotifier,
        ConditionVariableSourceViewModel.IConditionVariable, IConfigurationHolder
    {
        /// <summary>
        /// One row: a condition editor paired with the string value it maps to. Both properties
        /// raise change notifications, so the view updates when either is replaced.
        /// </summary>
        public class EnumConditionToValue : ReactiveObject
        {
            [Reactive] public SimpleConditionOperationViewModel Condition { get; set; }
            [Reactive] public string Value { get; set; }


            public EnumConditionToValue(SimpleConditionOperationViewModel condition, string value)
            {
                Condition = condition;
                Value = value;
            }

            /// <summary>
            /// A blank row, as created by the add command: a fresh condition editor and an empty
            /// value.
            /// </summary>
            public EnumConditionToValue()
            {
                Condition = new SimpleConditionOperationViewModel();
                Value = "";
            }
        }


        [Reactive] public string DefaultValue { get; set; }
        public ConditionResolver.ConditionType Type => ConditionResolver.ConditionType.Enum;

        public ICommand CreateConditionCommand { get; }
        public ICommand DeleteConditionCommand { get; }
        public ICommand MoveUpConditionCommand { get; }
        public ICommand MoveDownConditionCommand { get; }

        public ObservableCollection<EnumConditionToValue> ConditionValues { get; }


        /// <summary>
        /// Every command gets its target row as the command parameter, except the add command,
        /// which needs none.
        /// </summary>
        public EnumConditionVariableViewModel()
        {
            ConditionValues = new ObservableCollection<EnumConditionToValue>();
            EnforcePropertyChanged(nameof(ConditionValues));

            CreateConditionCommand = new ActionDelegateCommand(CreateConditionAction);
            DeleteConditionCommand = new ActionDelegateCommand<EnumConditionToValue>(DeleteConditionAction);
            MoveUpConditionCommand = new ActionDelegateCommand<EnumConditionToValue>(MoveUpConditionAction);
            MoveDownConditionCommand = new ActionDelegateCommand<EnumConditionToValue>(MoveDownConditionAction);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the commands exist before the stored
        /// pairs are loaded. Each pair's Item1 becomes a condition editor and Item2 its value.
        /// </summary>
        public EnumConditionVariableViewModel(EnumConditionModel enumConditionModel) : this()
        {
            ConditionValues = new ObservableCollection<EnumConditionToValue>();

            DefaultValue = enumConditionModel.DefaultValue;

            foreach (var variable in enumConditionModel.Values)
            {
                ConditionValues.Add(new EnumConditionToValue(
                    new SimpleConditionOperationViewModel(variable.Item1),
                    variable.Item2));
            }
        }


        /// <summary>
        /// Rows are written in their current order, so moves made with the up and down commands
        /// carry into the saved model. Each condition's configuration is cast to
        /// SimpleConditionModel.
        /// </summary>
        public object BuildConfiguration()
        {
            var list = new List<Tuple<SimpleConditionModel, string>>();

            foreach (var condition in ConditionValues)
            {
                list.Add(new Tuple<SimpleConditionModel, string>((SimpleConditionModel) condition.Condition.BuildConfiguration(), condition.Value));
            }

            return new EnumConditionModel() {DefaultValue = DefaultValue, Values = list};
        }

        private void CreateConditionAction()
        {
            ConditionValues.Add(new EnumConditionToValue());
        }

        private void DeleteConditionAction(EnumConditionToValue condition)
        {
            ConditionValues.Remove(condition);
        }

        /// <summary>
        /// An index of 0 (already first) or -1 (row not in the list) leaves the order unchanged.
        /// </summary>
        private void MoveUpConditionAction(EnumConditionToValue condition)
        {
            var index = ConditionValues.IndexOf(condition);

            if (index <= 0)
            {
                return;
            }

            ConditionValues.Move(index, index - 1);
        }

        /// <summary>
        /// With three rows, the last has index 2, which equals Count - 1, so it stays put. A row
        /// not in the list (-1) is skipped too.
        /// </summary>
        private void MoveDownConditionAction(EnumConditionToValue condition)
        {
            var index = ConditionValues.IndexOf(condition);

            if (index < 0 || index >= ConditionValues.Count - 1)
            {
                return;
            }

            ConditionValues.Move(index, index + 1);
        }
    }
}
