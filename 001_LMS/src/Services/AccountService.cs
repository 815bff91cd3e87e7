/*
 * Signs users in against an on-premises or cloud web service and keeps the signed-in account in
 * the local database, picking the service's repository from a keyed index. LoginUser only looks up
 * candidate base URLs for the login's domain. LoginOnPremUser or LoginCloudUser then builds an
 * Account and hands it to the shared Login, which authenticates, creates the account's folder,
 * saves the account as active and turns known failures into localized messages. CheckIsUserLogin,
 * GetCurrentUser and Logout all read that active account row, so Logout has to run while it is
 * still stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using Simple.OData.Client;
using Xamarin;
using LMS.Views.CustomViews;

namespace LMS.Services
{
    public class AccountService : IAccountService
    {
        readonly IDbRepository _dbRepository;
        readonly IFileService _fileService;
        /// <summary>
        /// Keyed by service type; each call picks its repository by the account's WebServiceType or
        /// by a fixed type.
        /// </summary>
        readonly IIndex<WebServiceTypeEnum, IWebServiceRepository> _webServiceRepository;
        readonly IAppLifecycleService _lifecycleService;

        public AccountService(IDbRepository dbRepository,
            IFileService fileService,
            IIndex<WebServiceTypeEnum, IWebServiceRepository> webServiceRepository,
            IAppLifecycleService lifecycleService)
        {
            _dbRepository = dbRepository;
            _fileService = fileService;
            _webServiceRepository = webServiceRepository;
            _lifecycleService = lifecycleService;
        }

        public bool CheckIsUserLogin()
        {
            return _dbRepository.GetActiveAccount() != null;
        }

        /// <summary>
        /// Queries only the on-premises service for base URLs of the login's domain. A null answer
        /// yields an empty UrlList, and failures come back in ErrorMessage instead of as
        /// exceptions.
        /// </summary>
        public async Task<LoginResult> LoginUser(string login)
        {
            try
            {
                var commonUrlList = new List<Tuple<WebServiceTypeEnum, string>>();

                var domain = ParseDomain(login);

                var baseUrls = await _webServiceRepository[WebServiceTypeEnum.OnPremService].GetBaseUrls(domain);

                if (baseUrls != null)
                    commonUrlList.AddRange(baseUrls);

                return new LoginResult { UrlList = commonUrlList };
            }
            catch (WebException)
            {
                return new LoginResult { ErrorMessage = AppResources.InternetErrorMessage };
            }
            catch (Exception e)
            {
                Insights.Report(e, "login", login, Insights.Severity.Error);
                return new LoginResult { ErrorMessage = AppResources.DefaultErrorMessage };
            }
        }

        public async Task<LoginResult> LoginOnPremUser(string login, string password, string baseUrl)
        {
            Account account = new Account
            {
                Password = password,
                BaseUrl = baseUrl,
                Domain = ParseDomain(login),
                WebServiceType = WebServiceTypeEnum.OnPremService
            };

            // The domain is parsed from the unchanged login, which gives the same result because
            // ParseDomain splits on either slash; only the stored login has forward slashes turned
            // into backslashes, so 'CORP/jdoe' becomes 'CORP\jdoe'.
            return await Login(account, login.Replace("/", "\\"));
        }

        public async Task<LoginResult> LoginCloudUser(string login, string domain)
        {
            Account account = new Account
            {
                WebServiceType = WebServiceTypeEnum.CloudService,
                Domain = domain
            };

            return await Login(account, login);
        }

        public string GetLastUserLogin()
        {
            var lastAccount = _dbRepository.GetLastUserAccount();
            return lastAccount?.Login;
        }

        public string GetUserUrl(string name)
        {
            var account = _dbRepository.GetAccountByLogin(name);
            return account?.BaseUrl;
        }

        public void UpdateVersion()
        {
            _dbRepository.UpdateVersion();
        }

        /// <summary>
        /// Shared by both login paths. The account returned by the repository replaces the caller's
        /// object, so every field set afterwards goes onto the returned account.
        /// </summary>
        async Task<LoginResult> Login(Account account, string login)
        {
            try
            {
                account.Login = login;
                account = await _webServiceRepository[account.WebServiceType].LoginUser(account);

                // The folder name joins the login with the service type's integer value, which
                // keeps the folders apart when the same login signs in through service types with
                // different values.
                account.Path = account.Login + (int)account.WebServiceType;
                account.IsActive = true;
                account.LoginTime = DateTime.UtcNow;

                _fileService.CreateDirectory(account.Path);
                _dbRepository.SaveAccount(account);
                Insights.Identify(account.Path, "Login", account.Login);

                return new LoginResult { IsAuthorizedResult = true };
            }
            catch (WebRequestException e)
            {
                // A 401 from the OData client means bad credentials and is not reported. Any other
                // status is reported with the login and base URL and shown as a connection
                // failure.
                if (e.Code == HttpStatusCode.Unauthorized)
                {
                    return new LoginResult { ErrorMessage = AppResources.LoginErrorMessage };
                }

                Insights.Report(e, "login-url", login + " " + account?.BaseUrl, Insights.Severity.Error);
                return new LoginResult { ErrorMessage = AppResources.CannotConnectUrlMessage };
            }
            catch (CloudUserCanceledAuthException)
            {
                return new LoginResult { ErrorMessage = AppResources.UserCanceledAuthenticationError };
            }
            catch (CloudUserMismatchAuthException e)
            {
                return new LoginResult { ErrorMessage = $"{AppResources.User} {e.RequestedUser} {AppResources.UserDoesNotMatch} {e.ReturnedUser}" };
            }
            catch (CloudNotValidLicenseException)
            {
                return new LoginResult { ErrorMessage = AppResources.NotValidLicenseError };
            }
            catch (WebException)
            {
                return new LoginResult { ErrorMessage = AppResources.InternetErrorMessage };
            }
            catch (Exception e)
            {
                Insights.Report(e, "login-url", login + " " + account?.BaseUrl, Insights.Severity.Error);
                return new LoginResult { ErrorMessage = AppResources.DefaultErrorMessage };
            }
        }

        public Account GetCurrentUser()
        {
            return _dbRepository.GetActiveAccount();
        }

        public async void Logout(bool needCloseApp = false)
        {
            // The account is read before _dbRepository.Logout so that its photo is still at hand
            // for clearing its cached image from all cache types.
            var account = _dbRepository.GetActiveAccount();
            HybridWebView.ResetCookies();
            await CachedImage.InvalidateCache(account.Photo, CacheType.All, true);
            _dbRepository.Logout();

            if (needCloseApp)
                _lifecycleService.CloseApp();
        }

        string ParseDomain(string login)
        {
            if (IsEmailLogin(login))
            {
                var positionOfSymbol = login.IndexOf('@') + 1;
                login = login.Substring(positionOfSymbol);

                if (!login.Contains("."))
                    return login;

                var indexOfFirstDot = login.IndexOf('.');
                return login.Substring(0, indexOfFirstDot);
            }

            var startIndex = GetStartIndex(login);
            return startIndex < 0 ? string.Empty : login.Substring(0, startIndex);
        }

        int GetStartIndex(string login)
        {
            var chars = new[] { '\\', '/' };

            return login.IndexOfAny(chars);
        }

        bool IsEmailLogin(string login)
        {
            return Regex.IsMatch(login, AppConstants.EmailRegex, RegexOptions.IgnoreCase);
        }
    }
}
