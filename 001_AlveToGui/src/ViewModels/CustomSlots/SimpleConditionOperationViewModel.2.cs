using AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.ViewModels.CustomSlots
{
    /// <summary>
    /// Editor for one custom-slot condition: variable, operation and comparison value.
    /// </summary>
    public class SimpleConditionOperationViewModel 
        : DeepPropertyChangedNotifier, IConfigurationHolder
    {
        private string _variableName;

        public string VariableName
        {
            get => _variableName;
            // Names are normalized to upper case with spaces trimmed, and blank becomes "EMPTY";
            // for example " hp " is stored as "HP". A null value throws here.
            set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref _variableName,
                    string.IsNullOrEmpty(value.ToUpper().Trim()) ? "EMPTY" : value.ToUpper().Trim());
        }

        [Reactive]
        public string Value { get; set; }

        [Reactive]
        public Operations Operation { get; set; }

        public SimpleConditionOperationViewModel(SimpleConditionModel simpleConditionModel)
        {
            VariableName = simpleConditionModel.VariableName;
            Value = simpleConditionModel.Value;
            Operation = simpleConditionModel.Operation;
        }

        /// <summary>
        /// Defaults for a newly added condition: the name becomes "EMPTY" and the operation is
        /// EQUAL.
        /// </summary>
        public SimpleConditionOperationViewModel()
        {
            VariableName = "";
            Value = "";
            Operation = Operations.EQUAL;
        }

        public object BuildConfiguration()
        {
            return new SimpleConditionModel()
            {
                Operation = Operation,
                Value = Value,
                VariableName = VariableName
            };
        }
    }
}
