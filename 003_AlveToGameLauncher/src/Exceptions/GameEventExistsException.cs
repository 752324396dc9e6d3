/*
 * An invalid-operation exception type that can only be built with a message.
 */
using System;

namespace AlveTo.GameLauncher.Exceptions
{
    public class GameEventExistsException : InvalidOperationException
    {
        public GameEventExistsException(string message) : base(message)
        {
        }
    }
}
