#region

#endregion

using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Features
{
    /// <summary>
    /// Builds the slot init sent to a client from the server's one, custom slot data and a variable
    /// resolver.
    /// </summary>
    public delegate CysalixSlotsInit ClientSlotInitializer(CysalixSlotsInit serverSlotsInit,
        CustomSlotData customSlotData, ISlotVariablesResolver parentVariablesResolver);
}
