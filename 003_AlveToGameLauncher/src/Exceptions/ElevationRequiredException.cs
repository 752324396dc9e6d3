/*
 * An invalid-operation exception type whose only constructor requires a message.
 */
using System;

namespace AlveTo.GameLauncher.Exceptions
{
    public class ElevationRequiredException : InvalidOperationException
    {
        public ElevationRequiredException(string message) : base(message)
        {
        }
    }
}
