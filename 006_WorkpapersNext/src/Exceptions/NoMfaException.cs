using System;

namespace Workpapers.Next.Exceptions
{
    /// <summary>
    /// Exception thrown when MFA is required but user doesn't have MFA setup.
    /// </summary>
    public class NoMfaException : Exception
    {
        /// <summary>
        /// Default message used when no message is given.
        /// </summary>
        public NoMfaException() : base("You must have Multi Factor Authentication (MFA) enabled to access this API.") { }
        public NoMfaException(string message) : base(message) { }
    }
}
