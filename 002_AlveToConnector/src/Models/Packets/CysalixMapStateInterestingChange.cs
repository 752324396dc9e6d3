/*
 * The payload is a single byte, 1 or 0 for Interesting, which ToPacket wraps as a GPS packet of
 * the download-interest type.
 */
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Models.Packets
{
    public class CysalixMapStateInterestingChange : IBinaryStructure
    {
        public bool Interesting { get; set; }

        public byte[] Assembly()
        {
            return new byte[] { Interesting ? (byte)1 : (byte)0 };
        }

        public void Parse(byte[] data)
        {
            // Any nonzero first byte counts as true; an empty array throws
            // IndexOutOfRangeException.
            Interesting = data[0] > 0;
        }

        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.Gps, (byte)GpsTypes.CysalixHttpDownloadInterestStateChange, Assembly());
        }
    }
}
