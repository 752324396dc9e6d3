using System;
using System.Runtime.Serialization;

namespace AlveTo.Connector.Exceprions
{
    /// <summary>
    /// An InvalidOperationException subtype so callers can catch duplicates separately from other
    /// invalid operations.
    /// </summary>
    public class GameDuplicateException : InvalidOperationException
    {
        public GameDuplicateException()
        {
        }

        public GameDuplicateException(string message) : base(message)
        {
        }

        public GameDuplicateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected GameDuplicateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
