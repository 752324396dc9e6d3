using System.Collections.Generic;

namespace AlveTo.Connector.Utils
{
    /// <summary>
    /// The game info stat string encoding: every block of up to 7 bytes is led by a mask byte
    /// (bit 0 always set); an even byte is written plus one and its mask bit (index + 1) is left
    /// clear, an odd byte is written as is and its bit is set. The output never holds a zero.
    /// </summary>
    public static class StatStringUtils
    {
        public static byte[] Encode(byte[] data)
        {
            var result = new List<byte>();
            for (int block = 0; block < data.Length; block += 7)
            {
                byte mask = 1;
                int maskIndex = result.Count;
                result.Add(0);
                for (int i = 0; i < 7 && block + i < data.Length; i++)
                {
                    byte b = data[block + i];
                    if (b % 2 == 0)
                    {
                        result.Add((byte)(b + 1));
                    }
                    else
                    {
                        result.Add(b);
                        mask |= (byte)(1 << (i + 1));
                    }
                }
                result[maskIndex] = mask;
            }
            return result.ToArray();
        }

        public static byte[] Decode(byte[] data)
        {
            var result = new List<byte>();
            for (int block = 0; block < data.Length; block += 8)
            {
                byte mask = data[block];
                for (int i = 0; i < 7 && block + 1 + i < data.Length; i++)
                {
                    byte b = data[block + 1 + i];
                    result.Add((mask & (1 << (i + 1))) == 0 ? (byte)(b - 1) : b);
                }
            }
            return result.ToArray();
        }
    }
}
