/*
 * Hosts a course web view whose credentials and course URL come from the page's binding context. A
 * toolbar button reloads it, and a progress bar shows while it navigates and hides once loading
 * finishes. The back button first steps back through the web view's history and only leaves the
 * page when there is no history or the start page is showing.
 */
using System;
using LMS.Interfaces;
using LMS.ViewModels;
using Xamarin.Forms;

namespace LMS.Views
{
    public partial class PlayNonScormPage: ContentPage, INavigationBarService
    {
		public PlayNonScormPage()
		{
			InitializeComponent();

			ToolbarItem refreshButton;
			// Outside iOS the item gets an icon and localized text; on iOS it carries only a name.
			if (Device.OS != TargetPlatform.iOS) 
			{
			    refreshButton = new ToolbarItem {
			        Icon = "arrowrefresh.png",
                    Order = ToolbarItemOrder.Primary,
                    Text = LMS.Resources.AppResources.RefreshButton
			    };
			} 
			else 
			{
			    refreshButton = new ToolbarItem { Name = "refresh" };
			}

            refreshButton.Clicked += (sender, args) =>
            {
                WebView.ReloadContent();
            };

            ToolbarItems.Add(refreshButton);

            WebView.Navigating += (sender, e) =>
            {
                ChangeProgressBarVisibility(true);
            };

            WebView.LoadFinished += (sender, e) =>
            {
                ChangeProgressBarVisibility(false);
                // Resets the bar so the next navigation starts from zero.
                ProgressBar.Progress = 0;
            };

		    WebView.OnProgressChanged += OnProgressChanged;

            WebView.SetBinding(CustomViews.HybridWebView.CredentialsProperty, "Credentials");
            WebView.SetBinding(CustomViews.HybridWebView.CourseUrlProperty, "CourseUrl");
		}

	    private void OnProgressChanged(object sender, double progress)
	    {
	        ProgressBar.Progress = progress;
	    }

        private void ChangeProgressBarVisibility(bool isVisible)
        {
            if (!isVisible)
            {
                // The height is read from the bar while it is still visible.
                ParentLayout.HeightRequest = ProgressBar.Height;
            }

            ProgressBar.IsVisible = isVisible;
        }

        protected override bool OnBackButtonPressed()
        {
            if (!ShouldPop())
            {
                // Returning true marks the press as handled, so the page stays open while the web
                // view steps back.
                return true;
            }
            return base.OnBackButtonPressed();
        }

        public bool ShouldPop()
        {
            var isInitialPage = (WebView.CurrentUrl == WebView.StartUrl);

            // only go back with WebView if it's not the initial page
            if (WebView.CanGoBack && !isInitialPage)
            {
                WebView.GoBack();
                return false;
            }
            return true;
        }
	}
}
