/*
 * Part of the plain Android stand-in (see README): the support library's toolbar. Its navigation
 * button (the menu or up arrow) calls the navigation click listener; PerformNavigationClick is the
 * launcher's touch of that button.
 */
using Android.Content;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        private View.IOnClickListener _navigationListener;

        public Toolbar(Context context) : base(context)
        {
        }

        public void SetNavigationOnClickListener(View.IOnClickListener listener)
        {
            _navigationListener = listener;
        }

        public bool PerformNavigationClick()
        {
            _navigationListener?.OnClick(this);
            return _navigationListener != null;
        }
    }
}
