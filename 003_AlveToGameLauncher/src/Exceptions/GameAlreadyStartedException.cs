/*
 * An invalid-operation exception type that can be built with a message or with the base class
 * default message.
 */
using System;

namespace AlveTo.GameLauncher.Exceptions
{
    public class GameAlreadyStartedException : InvalidOperationException
    {
        public GameAlreadyStartedException()
        {
        }

        public GameAlreadyStartedException(string message) : base(message)
        {
        }
    }
}
