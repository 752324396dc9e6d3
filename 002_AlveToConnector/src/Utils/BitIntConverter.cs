namespace AlveTo.Connector.Utils
{
    /// <summary>
    /// Byte order swaps, used on big-endian hosts to write little-endian wire values.
    /// </summary>
    public static class BitIntConverter
    {
        public static ushort ReverseBytes(ushort value)
        {
            return (ushort)((value & 0xFF) << 8 | value >> 8);
        }

        public static uint ReverseBytes(uint value)
        {
            return (value & 0x000000FF) << 24 | (value & 0x0000FF00) << 8 | (value & 0x00FF0000) >> 8 | (value & 0xFF000000) >> 24;
        }
    }
}
