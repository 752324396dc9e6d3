/*
 * An argument exception type that builds its message from a required and an actual version number.
 */
using System;

namespace AlveTo.GameLauncher.Exceptions
{
    public class GameVersionMismatchException : ArgumentException
    {
        private int _requiredVersion;
        private int _actualVersion;

        /// <summary>
        /// For example, required 6060 and actual 6072 give the message "Illegal game version.
        /// Required 6060 got 6072".
        /// </summary>
        public GameVersionMismatchException(int requiredVersion, int actualVersion)
            : base($"Illegal game version. Required {requiredVersion} got {actualVersion}")
        {
            _requiredVersion = requiredVersion;
            _actualVersion = actualVersion;
        }
    }
}
