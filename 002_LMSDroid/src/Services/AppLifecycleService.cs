/*
 * Closes the app by finishing the current Forms activity, and does nothing when that context is
 * not an Activity.
 */
using Android.App;
using LMS.Interfaces;
using Xamarin.Forms;

namespace LMS.Droid.Services
{
    public class AppLifecycleService : IAppLifecycleService
    {
        public void CloseApp()
        {
            (Forms.Context as Activity)?.Finish();
        }
    }
}
