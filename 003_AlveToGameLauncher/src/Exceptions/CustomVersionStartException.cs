/*
 * An argument exception type for refused custom version starts; it can be built with a message or
 * with the base default.
 */
using System;

namespace AlveTo.GameLauncher.Exceptions
{
    public class CustomVersionStartException : ArgumentException
    {
        public CustomVersionStartException()
        {
        }

        public CustomVersionStartException(string message) : base(message)
        {
        }
    }
}
