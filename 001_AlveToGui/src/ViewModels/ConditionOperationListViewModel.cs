/*
 * Exposes the names of the ConditionResolver.Operations enum as a string list, built once in the
 * constructor for binding.
 */
using System.Collections.Generic;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using ConditionResolver = AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver;

namespace AlveTo.Gui.ViewModels
{
    internal class ConditionOperationListViewModel
    {
        public ConditionOperationListViewModel()
        {
            // Enum.GetNames returns the names ordered by their underlying values, so the list
            // follows that order.
            OperationList = new List<string>(System.Enum.GetNames(typeof(ConditionResolver.Operations)));
        }

        public List<string> OperationList { get; }
    }
}
