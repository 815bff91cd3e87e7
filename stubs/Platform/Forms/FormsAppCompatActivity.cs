/*
 * Part of the plain Android stand-in (see README): the activity that hosts a Forms application.
 * LoadApplication makes the app current and starts it; pausing and resuming put it to sleep and
 * wake it; the back key goes to the main page first and finishes the activity when nothing there
 * handles it, as Android does.
 */
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.Current = application;
            application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (IsPaused)
            {
                _application?.SendResume();
            }
        }
    }
}
