/*
 * Moves between pages of a Xamarin.Forms app whose main page is a master-detail page, resolving
 * each page and its view model through the view factory. Detail pages are cached, one
 * NavigationPage per view model type, until ChangeMainPage replaces the main page and empties the
 * cache. Push, Pop and RemovePreviousPage work on whichever NavigationPage is the current detail.
 * A reachability flag, kept current by a network event handler, decides the navigation bar color
 * applied on every navigation and on each reachability change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LMS.Interfaces;
using Xamarin.Forms;

namespace LMS.Services
{
    public class Navigator : INavigator
    {
        /// <summary>
        /// Holds one NavigationPage per view model type, so returning to a section reuses its page
        /// and view model.
        /// </summary>
        readonly Dictionary<Type, NavigationPage> _detailPageDictionary;
        readonly IViewFactory _viewFactory;
        readonly INetwork _network;

        bool _isInternetEnable;

        public Navigator(IViewFactory viewFactory, INetwork network)
        {
            _viewFactory = viewFactory;
            _network = network;
            _detailPageDictionary = new Dictionary<Type, NavigationPage>();
            CheckInternetConnection();
        }

        public TViewModel ChangeMainPage<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
        {
            // The cached detail pages belong to the master-detail page being replaced, so the
            // cache is emptied first.
            _detailPageDictionary.Clear();
            TViewModel viewModel;
            var page = _viewFactory.Resolve(out viewModel, setStateAction);
            Application.Current.MainPage = page;

            return viewModel;
        }

        public async Task<TViewModel> ChangeDetailPage<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
        {
            NavigationPage navigationPage;
            TViewModel viewModel;
            // A cached section is reset to its root page without animation. Its existing view
            // model gets the new state only when setStateAction is given.
            if (_detailPageDictionary.ContainsKey(typeof(TViewModel)))
            {
                navigationPage = _detailPageDictionary[typeof(TViewModel)];
                await navigationPage.PopToRootAsync(false);
                viewModel = navigationPage.CurrentPage.BindingContext as TViewModel;

                if (setStateAction != null)
                {
                    viewModel?.SetState(setStateAction);
                }
            }
            else
            {
                var page = _viewFactory.Resolve(out viewModel, setStateAction);
                navigationPage = new NavigationPage(page)
                {
                    BarTextColor = Color.White
                };
                _detailPageDictionary.Add(typeof(TViewModel), navigationPage);
            }

            ChangeNavigationBarColor(navigationPage);

            // If the main page is not a master-detail page, the page is still cached and its view
            // model returned, but nothing is shown.
            var masterPage = Application.Current.MainPage as MasterDetailPage;

            if (masterPage != null)
            {
                masterPage.Detail = navigationPage;
            }

            return viewModel;
        }

        public async Task<IViewModel> Pop(bool animated = true)
        {
            var navigationPage = GetNavigationPage();

            if (navigationPage == null)
                return null;

            ChangeNavigationBarColor(navigationPage);

            // Returns the view model of the page just removed, not of the page now on top.
            var page = await navigationPage.PopAsync(animated);
            return page?.BindingContext as IViewModel;
        }

        public async Task<TViewModel> Push<TViewModel>(Action<TViewModel> setStateAction = null, bool animated = true) where TViewModel : class, IViewModel
        {
            var navigationPage = GetNavigationPage();

            if (navigationPage == null)
                return null;

            TViewModel viewModel;
            var page = _viewFactory.Resolve(out viewModel, setStateAction);

            ChangeNavigationBarColor(navigationPage);

            await navigationPage.PushAsync(page, animated);

            return viewModel;
        }

        public async Task<TViewModel> Push<TViewModel>(TViewModel viewModel) where TViewModel : class, IViewModel
        {
            var navigationPage = GetNavigationPage();
            if (navigationPage == null)
                return null;

            var page = _viewFactory.Resolve(viewModel);

            ChangeNavigationBarColor(navigationPage);

            await navigationPage.PushAsync(page);

            return viewModel;
        }

        public IViewModel RemovePreviousPage()
        {
            var navigationPage = GetNavigationPage();
            if (navigationPage == null)
                return null;

            // Removes the page just below the top one. With a stack of A, B, C the count is 3,
            // index 1 is B, and B's view model is returned.
            var count = navigationPage.Navigation.NavigationStack.Count;
            var page = navigationPage.Navigation.NavigationStack[count - 2];
            navigationPage.Navigation.RemovePage(page);

            return page.BindingContext as IViewModel;
        }

        NavigationPage GetNavigationPage()
        {
            var masterPage = Application.Current.MainPage as MasterDetailPage;
            return masterPage?.Detail as NavigationPage;
        }

        void CheckInternetConnection()
        {
            _isInternetEnable = _network.InternetConnectionStatus() != NetworkStatus.NotReachable;
            // Subscribed once for the navigator's lifetime. Each reachability change updates the
            // shared flag and recolors the current detail page.
            _network.ReachabilityChanged += status =>
            {
                _isInternetEnable = status != NetworkStatus.NotReachable;
                var masterPage = Application.Current.MainPage as MasterDetailPage;
                ChangeNavigationBarColor(masterPage?.Detail);
            };
        }

        void ChangeNavigationBarColor(Page page)
        {
            var navigationPage = page as NavigationPage;

            if (navigationPage != null)
            {
                // The change is posted to the main thread, so this method works from the
                // reachability handler as well as from navigation calls. The first color is used
                // while the network is reachable and the second otherwise.
                Device.BeginInvokeOnMainThread(() =>
                {
                    navigationPage.BarBackgroundColor = _isInternetEnable ? Color.FromHex("#DD642E") : Color.FromHex("#7F7F7F");
                });
            }
        }
    }
}
