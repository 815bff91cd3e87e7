/*
 * Signs a user in against Azure AD through ADAL and hands back access tokens. Login and GetToken
 * both go through Authenticate, which builds an AuthenticationContext for the domain on the shared
 * token cache. It then requests a token for the fixed resource and client, bound to the given
 * login. Login first clears that shared cache so no cached token is reused, and it turns
 * cancellation and user-mismatch errors into the app's own exceptions.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Xamarin.Forms;

namespace LMS.Droid.Services
{
    /// <summary>
    /// Сервис аутентификации пользователя.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Получает токен.
        /// </summary>
        /// <returns>Токен.</returns>
        public async Task<string> GetToken(string login, string domain)
        {
            // Unlike Login, this does not clear the cache, so ADAL may answer from a cached token
            // for the user without prompting.
            var authenticationResult = await Authenticate(login, domain);

            return authenticationResult.AccessToken;
        }

        public void ClearCache(string domain)
        {
            // TokenCache.DefaultShared is one process-wide cache, so Clear drops tokens for every
            // authority, not only this domain's.
            var authContext = new AuthenticationContext(GetAuthServiceUrl(domain), TokenCache.DefaultShared);

            authContext.TokenCache.Clear();
        }

        public async Task<Account> Login(Account account)
        {
            try
            {
                ClearCache(account.Domain);
                var result = await Authenticate(account.Login, account.Domain);
                // Login is replaced by the user id ADAL reports, and becomes null when the result
                // carries no UserInfo.
                account.Login = result.UserInfo?.DisplayableId;
                return account;
            }
            catch (AdalServiceException e) when (e.ErrorCode == AdalError.AuthenticationCanceled)
            {
                // Cancelling the sign-in dialog surfaces as a service exception with this error
                // code; every other ADAL error propagates unchanged.
                throw new CloudUserCanceledAuthException();
            }
            catch (AdalUserMismatchException ex)
            {
                // RequiredDisplayableId in Authenticate is what makes ADAL raise this when the
                // signed-in user differs from the requested login.
                throw new CloudUserMismatchAuthException(ex.RequestedUser, ex.ReturnedUser);
            }
        }

        private async Task<AuthenticationResult> Authenticate(string login, string domain)
        {
            var authContext = new AuthenticationContext(GetAuthServiceUrl(domain), TokenCache.DefaultShared); 
            // PlatformParameters needs the current activity to host the interactive sign-in UI;
            // null is passed when Forms.Context is not an Activity.
            var context = Forms.Context as Activity;
            return await authContext.AcquireTokenAsync(AppConstants.ResourceId,
                                                        AppConstants.ClientId,
                                                       new Uri(AppConstants.RedirectUrl),
                                                       new PlatformParameters(context),
                                                       new UserIdentifier(login, UserIdentifierType.RequiredDisplayableId));
        }

        private string GetAuthServiceUrl(string domain)
        {
            return $"{AppConstants.AuthServiceBaseUrl}{domain}{AppConstants.AuthServiceUrlEnd}";
        }
    }
}
