/*
 * Computes the standard CRC-32 through the HashAlgorithm interface: a 256-entry table built once,
 * a register started at 0xFFFFFFFF, one table lookup per byte, and the inverted register as the
 * result; for "123456789" the hash bytes are CB F4 39 26.
 */
using System.Security.Cryptography;

namespace AlveTo.Connector.Utils
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320) as a HashAlgorithm; the hash is the value's big-endian bytes.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private static readonly uint[] table = CreateTable();
        private uint crc;

        public Crc32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        private static uint[] CreateTable()
        {
            var result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                // Eight right shifts per byte value, XORing in the polynomial whenever a 1 bit
                // falls off.
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ c >> 1 : c >> 1;
                }
                result[i] = c;
            }
            return result;
        }

        public override void Initialize()
        {
            crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                // The low byte of register XOR input picks the table entry, which is XORed with
                // the register shifted right by 8.
                crc = table[(crc ^ array[i]) & 0xFF] ^ crc >> 8;
            }
        }

        protected override byte[] HashFinal()
        {
            uint value = ~crc;
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
