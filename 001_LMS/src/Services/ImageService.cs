/*
 * Configures the platform image loader with an HTTP client built for the current user's web
 * service type. The setup runs when InitImageService is called, or again after the network becomes
 * reachable while the last attempt has not succeeded. _isSuccessInitialized is the only state that
 * links the two paths: InitImageService sets it, and the reachability handler reads it to decide
 * whether to retry.
 */
namespace LMS.Services
{
    using System.Threading.Tasks;

    using Autofac.Features.Indexed;

    using FFImageLoading.Config;

    using LMS.Interfaces;
    using LMS.Models.Enums;

    public class ImageService : IImageService
    {
        #region Fields

        private readonly IPlatformImageService _platformImageService;

        private readonly IAccountService _accountService;

        private readonly IIndex<WebServiceTypeEnum, IWebServiceRepository> _webServiceRepository;

        private bool _isSuccessInitialized;

        #endregion

        #region Constructors

        public ImageService(
            IPlatformImageService platformImageService,
            IAccountService accountService,
            IIndex<WebServiceTypeEnum, IWebServiceRepository> webServiceRepository,
            INetwork network)
        {
            this._platformImageService = platformImageService;
            this._accountService = accountService;
            this._webServiceRepository = webServiceRepository;
            // The constructor only subscribes and never calls InitImageService, so the flag stays
            // false until the service is set up explicitly or a reachability change succeeds.
            network.ReachabilityChanged += this.NetworkOnReachabilityChanged;
        }

        #endregion

        private async void NetworkOnReachabilityChanged(NetworkStatus networkStatus)
        {
            // Any status other than NotReachable triggers a retry, but only while no setup has
            // succeeded; after a success, further network changes do nothing.
            if (networkStatus != NetworkStatus.NotReachable && !this._isSuccessInitialized)
            {
                await this.InitImageService();
            }
        }

        public async Task InitImageService()
        {
            try
            {
                var account = this._accountService.GetCurrentUser();
                // The repository is looked up in the keyed index by the account's WebServiceType,
                // so each service type gets its own client.
                var client = await this._webServiceRepository[account.WebServiceType].GetHttpClient(account);
                var config = new Configuration() { HttpClient = client };
                this._platformImageService.InitImageService(config);
                this._isSuccessInitialized = true;
            }
            catch (System.Exception)
            {
                // Any exception in these steps, such as a missing account or key or a failed
                // client request, leaves the flag false so the next reachability change tries
                // again.
                this._isSuccessInitialized = false;
            }
        }
    }
}
