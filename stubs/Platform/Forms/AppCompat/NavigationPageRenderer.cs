/*
 * Part of the plain Android stand-in (see README): the renderer of a NavigationPage. When its page
 * is set it creates the toolbar (the layout ToolbarResource names holds one toolbar) as its first
 * child; layout places the toolbar along the top.
 */
using Context = global::Android.Content.Context;
using Toolbar = global::Android.Support.V7.Widget.Toolbar;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        private const int ToolbarHeight = 168;

        private Toolbar _toolbar;

        public NavigationPageRenderer(Context context) : base(context)
        {
        }

        [System.Obsolete("Use the constructor that takes a Context")]
        public NavigationPageRenderer() : base(Forms.Context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && _toolbar == null)
            {
                _toolbar = new Toolbar(Context);
                AddView(_toolbar);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _toolbar?.Layout(0, 0, r - l, ToolbarHeight);
        }
    }
}
