using System;

namespace Workpapers.Next.Core.Exceptions
{
    /// <summary>
    /// An exception which should have its message shown to the user. The idea is that
    /// only a handful of known exceptions defined exceptionally in this dll are the 
    /// only ones which are allowed to be shown to the end user, as these were crafted
    /// specifically with the end user satisfaction in mind.
    /// </summary>
    public class UserException : System.Exception
    {
        /// <summary>
        /// An optional identifier for the error, this can be used to lookup
        /// the message for a specific id in an alternate language or culture.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Id is not set here and stays null until assigned after construction. innerException
        /// defaults to null, so one constructor covers both the plain and the wrapping case.
        /// </summary>
        public UserException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// An exception raised from actions that a user is not authorised to complete on 
    /// third party software
    /// </summary>
    public class ThirdPartyUnauthorisedException : Exception
    {
        /// <summary>
        /// Derives from Exception, not UserException, so a handler catching UserException will not
        /// catch it.
        /// </summary>
        public ThirdPartyUnauthorisedException(string message) : base(message)
        {

        }

        public ThirdPartyUnauthorisedException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    /// <summary>
    /// An exception raised when third party software is required but has not been setup
    /// </summary>
    public class ThirdPartyNotSetupException : Exception
    {
        /// <summary>
        /// Also not a UserException, so UserException handlers skip it.
        /// </summary>
        public ThirdPartyNotSetupException(string message) : base(message)
        {

        }

        public ThirdPartyNotSetupException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
