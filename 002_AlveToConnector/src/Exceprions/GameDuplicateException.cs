using System;
using System.Runtime.Serialization;

namespace AlveTo.Connector.Exceprions
{
    /// <summary>
    /// Derives from InvalidOperationException, so existing handlers for that type also catch it.
    /// The protected constructor supports serialization.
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
