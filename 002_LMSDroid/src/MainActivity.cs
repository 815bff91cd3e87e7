/*
 * Hosts the Xamarin.Forms app in one Android activity and routes course links into it. OnCreate
 * sets up the libraries, creates the App and stores it in a static property, then checks the
 * launch intent for a course id. Because the activity is single-task, links that arrive while it
 * is running come through OnNewIntent and take the same path. The App must already exist before
 * any intent is handled. Back on a root page sends the task to the background, and destroying the
 * activity ends the whole process.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Net;
using Android.Graphics;
using Android.Media;
using System.Web;
using LMS.Constants;
using Application = Xamarin.Forms.Application;

namespace LMS.Droid
{
    [Activity(Label = "GARBETRO LMS", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { Intent.ActionView },
        DataScheme = "https",
        DataHosts = new[] { "lms-qa.example", "lms.example" },
        DataPath = "/CourseRedirect",
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Application instance will be used for deeplinks callbacks
        /// </summary>
        public static App ApplicationInstance { get; private set; }
        /// <summary>
        /// App start method
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            // The tab and toolbar layouts are set before base.OnCreate so that the base activity
            // uses them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Xamarin.Insights.Initialize(AppConstants.InsightsApiKey, ApplicationContext, false);
            FFImageLoading.Forms.Droid.CachedImageRenderer.Init();
            // A zero timeout makes host names resolve again instead of reusing a cached address.
            System.Net.ServicePointManager.DnsRefreshTimeout = 0;
            global::Xamarin.Forms.Forms.Init(this, bundle);
            ApplicationInstance = new App();
            
            LoadApplication(ApplicationInstance);
            // This runs after the App is created, because HandleIntentExtras calls into
            // ApplicationInstance.
            HandleIntentExtras(Intent);
        }

        public override void OnBackPressed()
        {
            var masterDetail = Application.Current.MainPage as MasterDetailPage;
            // Only acts when the side menu is closed and the detail is not a NavigationPage or
            // sits on its root page with no modals; otherwise normal back navigation runs.
            if (masterDetail != null && !masterDetail.IsPresented)
            {
                if (!(masterDetail.Detail is NavigationPage detail) ||
                    detail.Navigation.NavigationStack.Count == 1 && detail.Navigation.ModalStack.Count == 0)
                {
                    MoveTaskToBack(true);
                    return;
                }
            }
            base.OnBackPressed();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntentExtras(intent);
        }

        private void HandleIntentExtras(Intent intent)
        {
            var courseId = GetCourseId(intent);
            if (courseId != null)
            {
                ApplicationInstance.OnCourseOpen((Guid)courseId);
            }
        }

        // Returns null when the intent, its data or its query is missing, when the key is absent,
        // or when the value does not parse as a Guid, such as "abc".
        private Guid? GetCourseId(Intent intent)
        {
            if (intent != null && intent.Data?.Query != null)
            {
                var courseId = HttpUtility.ParseQueryString(intent.Data.Query).Get(AppConstants.CourseIdKey);
                if (courseId != null && Guid.TryParse(courseId, out var parsedCourseId))
                {
                    return parsedCourseId;
                }
            }
            return null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Hands the result to the ADAL helper so that a pending interactive sign-in can
            // finish.
            AuthenticationAgentContinuationHelper.SetAuthenticationAgentContinuationEventArgs(requestCode, resultCode, data);
        }

        /// <summary>
        /// In case of we facing app close we want to clean up memory
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Kills the process after the activity is destroyed, which ends all of the app's state
            // with it.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
