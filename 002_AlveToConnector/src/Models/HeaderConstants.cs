/*
 * Header byte values; the W3GsTypes codes are documented as lying under the 0xF7 header.
 */
namespace AlveTo.Connector.Models
{
    public enum HeaderConstants : byte
    {
        W3Gs = 0xF7,
        Gps = 0xF8,
    }
}
