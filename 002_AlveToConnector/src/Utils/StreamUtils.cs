using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlveTo.Connector.Utils
{
    /// <summary>
    /// Reading helpers for packet payloads.
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// Reads UTF-8 bytes up to and including the terminating zero; an immediate zero gives "".
        /// Past the end of the stream it throws EndOfStreamException.
        /// </summary>
        public static string ReadNullTerminated(this BinaryReader reader)
        {
            var bytes = new List<byte>();
            byte b;
            while ((b = reader.ReadByte()) != 0)
            {
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
