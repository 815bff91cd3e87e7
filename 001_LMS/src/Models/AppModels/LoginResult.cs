/*
 * Outcome of a login attempt: error and authorisation flags, an error message, and a list of pairs
 * of service type and URL.
 */
using System;
using System.Collections.Generic;

using LMS.Models.Enums;

namespace LMS.Models.AppModels
{
    public class LoginResult
    {
        private string _errorMessage;

        public bool IsErrorResult { get; set; }

        public bool IsAuthorizedResult { get; set; }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Assigning ErrorMessage, even with null, sets IsErrorResult to true. This setter
            // never clears the flag, so reset it explicitly if that is needed.
            set
            {
                _errorMessage = value;
                IsErrorResult = true;
            }
        }

        /// <summary>
        /// Stores user's type and corresponded url (server and cloud services)
        /// </summary>
        public List<Tuple<WebServiceTypeEnum, string>> UrlList { get; set; }
    }
}
