/*
 * Part of the plain Android stand-in (see README): an activity and the lifecycle calls Android makes
 * on it. The Perform* methods are what the system (here the launcher) calls; they run the protected
 * On* members. Moving the task to the back pauses the activity; Finish marks it finishing.
 */
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        private bool _paused;

        public Intent Intent { get; set; } = new Intent(Intent.ActionMain);

        public bool IsFinishing { get; private set; }

        public bool IsTaskInBackground { get; private set; }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        public void PerformPause()
        {
            if (!_paused)
            {
                _paused = true;
                OnPause();
            }
        }

        public void PerformResume()
        {
            IsTaskInBackground = false;
            OnResume();
            _paused = false;
        }

        public void PerformDestroy() => OnDestroy();

        /// <summary>True while the activity is paused, so OnResume can tell a return from the first start.</summary>
        protected bool IsPaused => _paused;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            IsTaskInBackground = true;
            PerformPause();
            return true;
        }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }
}
