/*
 * Holds one editable condition (variable name, comparison value and operation) and turns it back
 * into a SimpleConditionModel through BuildConfiguration. It is built either from a stored model
 * or with defaults for a new condition, and the variable name is normalized each time it is set.
 */
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SimpleConditionModel = AlveTo.Gui.Models.Settings.CustomSlots.SimpleConditionModel;

namespace AlveTo.Gui.ViewModels.CustomSlots;

public class SimpleConditionOperationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder
{
    private string _variableName;

    public string VariableName
    {
        get => _variableName;
        // Trims and upper-cases the name, so " temp " is stored as "TEMP"; an empty or
        // whitespace-only name is stored as "EMPTY". The value must not be null, because ToUpper
        // is called on it directly.
        set => this.RaiseAndSetIfChanged(ref _variableName, string.IsNullOrEmpty(value.ToUpper().Trim()) ? "EMPTY" : value.ToUpper().Trim());
    }

    [Reactive] public string Value { get; set; }
    [Reactive] public ConditionResolver.Operations Operation { get; set; }

    public SimpleConditionOperationViewModel(SimpleConditionModel simpleConditionModel)
    {
        // Goes through the setter, so names loaded from a stored model are normalized as well.
        VariableName = simpleConditionModel.VariableName;
        Value = simpleConditionModel.Value;
        Operation = simpleConditionModel.Operation;
    }

    /// <summary>
    /// Defaults for a newly added condition: the name becomes "EMPTY" and the operation is
    /// Equal.
    /// </summary>
    public SimpleConditionOperationViewModel()
    {
        VariableName = "";
        Value = "";
        Operation = ConditionResolver.Operations.Equal;
    }

    /// <summary>
    /// Copies the current values into a new model; the name has already passed the setter, so it is
    /// never empty here.
    /// </summary>
    public object BuildConfiguration()
    {
        return new SimpleConditionModel
        {
            Operation = Operation,
            Value = Value,
            VariableName = VariableName
        };
    }
}
