/*
 * Exception carrying both user names when cloud authentication returns a different user from the
 * one requested.
 */
using System;

namespace LMS.Models.AppModels
{
    public class CloudUserMismatchAuthException : Exception
    {
        /// <summary>
        /// Only this constructor sets the names, since their setters are private.
        /// </summary>
        public CloudUserMismatchAuthException(string requestedUser, string returnedUser)
        {
            RequestedUser = requestedUser;
            ReturnedUser = returnedUser;
        }

        public string ReturnedUser { get; private set; }

        public string RequestedUser { get; private set; }
    }
}
