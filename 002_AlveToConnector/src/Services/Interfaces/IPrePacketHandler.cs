/*
 * Internal interface mirroring IPacketHandler with Pre-named callbacks and order values for local
 * and remote packets, each returning a PacketContinueAction.
 */
using AlveTo.Connector.Models;
using System;

namespace AlveTo.Connector.Services.Interfaces
{
    internal interface IPrePacketHandler
    {
        int OrderFromPreLocal { get; }

        int OrderFromPreRemote { get; }

        PacketContinueAction OnPreLocalPacket(WarcraftIIIPacket packet, System.Type source);

        PacketContinueAction OnPreRemotePacket(WarcraftIIIPacket packet, System.Type source);
    }
}
