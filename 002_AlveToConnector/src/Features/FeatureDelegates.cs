/*
 * ClientSlotInitializer returns a CysalixSlotsInit from the server's, custom slot data and a
 * resolver; PlayerStateChange reports a player's state.
 */
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Features
{
    public delegate CysalixSlotsInit ClientSlotInitializer(CysalixSlotsInit serverSlotsInit, CustomSlotData customSlotData, ISlotVariablesResolver parentVariablesResolver);

    public delegate void PlayerStateChange(byte playerId, PlayerStateType state);
}
