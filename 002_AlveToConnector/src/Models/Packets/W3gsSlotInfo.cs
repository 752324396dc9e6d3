/*
 * Parses a W3GS slot info payload: a leading ushort that is read past, a slot count byte, then
 * that many nine-byte slots, each handed to GameSlot.Parse. For 12 slots that is 2 + 1 + 108
 * bytes. Assembly is not supported.
 */
using AlveTo.Connector.Services.Interfaces;
using System;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    public class W3gsSlotInfo : IBinaryStructure
    {

        public GameSlot[] Slots { get; set; }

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
            for (int i = 0; i < numSlots; i++)
            {
                Slots[i] = new GameSlot();
                Slots[i].Parse(stream.ReadBytes(9));
            }
        }
    }
}
