/*
 * Plain stand-in for the sign-in library (see README). There is no sign-in server or interactive
 * sign-in here: AcquireTokenAsync signs in the user it is asked for, without UI, and returns a
 * token that names that user (Base64 of the UTF-8 sign-in name), which the server replacement
 * accepts. Tokens are kept in the token cache per authority, resource, client and user until it is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class AuthenticationContext
    {
        public AuthenticationContext(string authority, TokenCache tokenCache)
        {
            Authority = authority;
            TokenCache = tokenCache;
        }

        public string Authority { get; }

        public TokenCache TokenCache { get; }

        public Task<AuthenticationResult> AcquireTokenAsync(string resource, string clientId, Uri redirectUri, PlatformParameters parameters, UserIdentifier userId)
        {
            var key = string.Join("|", Authority, resource, clientId, userId.Id);
            var result = TokenCache.Find(key);
            if (result == null)
            {
                result = new AuthenticationResult(Convert.ToBase64String(Encoding.UTF8.GetBytes(userId.Id)), new UserInfo(userId.Id));
                TokenCache.Add(key, result);
            }
            return Task.FromResult(result);
        }
    }

    public class TokenCache
    {
        private readonly Dictionary<string, AuthenticationResult> _items = new Dictionary<string, AuthenticationResult>();

        public static TokenCache DefaultShared { get; } = new TokenCache();

        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }

        internal AuthenticationResult Find(string key)
        {
            lock (_items)
            {
                return _items.TryGetValue(key, out var result) ? result : null;
            }
        }

        internal void Add(string key, AuthenticationResult result)
        {
            lock (_items)
            {
                _items[key] = result;
            }
        }
    }

    public class PlatformParameters
    {
        public PlatformParameters(Activity callerActivity)
        {
            CallerActivity = callerActivity;
        }

        public Activity CallerActivity { get; }
    }

    public enum UserIdentifierType
    {
        UniqueId,
        OptionalDisplayableId,
        RequiredDisplayableId
    }

    public class UserIdentifier
    {
        public UserIdentifier(string id, UserIdentifierType type)
        {
            Id = id;
            Type = type;
        }

        public string Id { get; }

        public UserIdentifierType Type { get; }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string accessToken, UserInfo userInfo)
        {
            AccessToken = accessToken;
            UserInfo = userInfo;
        }

        public string AccessToken { get; }

        public UserInfo UserInfo { get; }
    }

    public class UserInfo
    {
        internal UserInfo(string displayableId)
        {
            DisplayableId = displayableId;
        }

        public string DisplayableId { get; }
    }

    public static class AdalError
    {
        public const string AuthenticationCanceled = "authentication_canceled";
    }

    public class AdalServiceException : Exception
    {
        public AdalServiceException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class AdalUserMismatchException : Exception
    {
        public AdalUserMismatchException(string requestedUser, string returnedUser) : base($"Signed in as {returnedUser}, not as the requested {requestedUser}")
        {
            RequestedUser = requestedUser;
            ReturnedUser = returnedUser;
        }

        public string RequestedUser { get; }

        public string ReturnedUser { get; }
    }

    /// <summary>
    /// Hands the result of an interactive sign-in activity back to the waiting request. Sign-in
    /// here never starts an activity, so there is never a request waiting.
    /// </summary>
    public static class AuthenticationAgentContinuationHelper
    {
        public static void SetAuthenticationAgentContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
