/*
 * Parses the slot info sent to a joining player: the same ushort, count byte and nine-byte slots
 * as W3gsSlotInfo. These are followed by a uint32 random seed, a layout style byte, a player slots
 * byte and, last, the id given to the joining player. Any further bytes are ignored, and Assembly
 * is not supported.
 */
using AlveTo.Connector.Services.Interfaces;
using System;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsSlotInfoJoin : IBinaryStructure
    {

        public byte PlayerId { get; set; }

        public GameSlot[] Slots { get; set; }

        public uint RandomSeed { get; set; }

        public byte LayoutStyle { get; set; }

        public byte PlayerSlots { get; set; }

        public byte[] Assembly()
        {
            throw new NotSupportedException();
        }

        public void Parse(byte[] data)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(data));
            ushort slotSize = stream.ReadUInt16();
            byte numSlots = stream.ReadByte();
            Slots = new GameSlot[numSlots];
            for (int i = 0; i < numSlots; ++i)
            {
                Slots[i] = new GameSlot();
                Slots[i].Parse(stream.ReadBytes(9));
            }

            RandomSeed = stream.ReadUInt32();
            LayoutStyle = stream.ReadByte();
            PlayerSlots = stream.ReadByte();

            PlayerId = stream.ReadByte();
        }
    }
}
