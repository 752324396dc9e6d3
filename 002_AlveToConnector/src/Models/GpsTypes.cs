/*
 * Byte message codes for the Gps family; each value is a wire code and must match exactly.
 */
namespace AlveTo.Connector.Models
{
    public enum GpsTypes : byte
    {
        Init = 0x01,
        Reconnect = 0x02,
        Ack = 0x03,
        Reject = 0x04,
        /// <summary>
        /// The codes jump from 0x04 to 0x0A here, so 0x05 to 0x09 have no names.
        /// </summary>
        SyroNiaInit = 0x0A,
        CysalixDownloadMapLink = 0x0B,
        CysalixHttpDownloadInterestStateChange = 0x0C,
        CysalixSlotsBindVariables = 0x0D,
        CysalixSlotsInit = 0x0E,
        CysalixChangeNickname = 0x0F,
        CysalixSlotsUpdateTemplates = 0x10,
    }
}
