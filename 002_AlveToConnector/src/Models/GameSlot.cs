using AlveTo.Connector.Services.Interfaces;
using System;

namespace AlveTo.Connector.Models
{
    /// <summary>
    /// One 9-byte slot of the slot info block: player id, download status, slot status, computer
    /// flag, team, colour, race, computer type, handicap.
    /// </summary>
    public class GameSlot : IBinaryStructure
    {
        public byte PlayerId { get; set; }
        public byte DownloadStatus { get; set; }
        public byte SlotStatus { get; set; }
        public byte Computer { get; set; }
        public byte Team { get; set; }
        public byte Colour { get; set; }
        public byte Race { get; set; }
        public byte ComputerType { get; set; }
        public byte Handicap { get; set; }

        public byte[] Assembly()
        {
            return new[] { PlayerId, DownloadStatus, SlotStatus, Computer, Team, Colour, Race, ComputerType, Handicap };
        }

        public void Parse(byte[] data)
        {
            PlayerId = data[0];
            DownloadStatus = data[1];
            SlotStatus = data[2];
            Computer = data[3];
            Team = data[4];
            Colour = data[5];
            Race = data[6];
            ComputerType = data[7];
            Handicap = data[8];
        }
    }
}
