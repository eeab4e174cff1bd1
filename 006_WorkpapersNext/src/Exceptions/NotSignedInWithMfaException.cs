/*
 * Exception that asks the user to sign in again so MFA takes effect; the parameterless form uses a
 * fixed message.
 */
using System;

namespace Workpapers.Next.Exceptions
{
    public class NotSignedInWithMfaException : Exception
    {
        public NotSignedInWithMfaException() : base("You must have Sign In again to activate MFA") { }
        public NotSignedInWithMfaException(string message) : base(message) { }
    }
}
