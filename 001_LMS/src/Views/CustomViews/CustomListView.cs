/*
 * A list view that recycles cells on Android and retains them on other platforms, and that raises
 * a reload event for subscribers only when it has items.
 */
using System;
using System.Linq;
using LMS.Helpers;
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public class CustomListView : ListView
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public CustomListView() : base(Device.OS == TargetPlatform.Android ? ListViewCachingStrategy.RecycleElement : ListViewCachingStrategy.RetainElement)
        {
        }

        /// <summary>
        /// SetOnReloadItemRequested.
        /// </summary>
        public event EventHandler OnReloadItemRequested;

        /// <summary>
        /// Method to trigger OnReloadItemRequested when ListView is not empty
        /// </summary>
        public void ReloadItem()
        {
            // When ItemsSource is null the conditional chain yields null, which is not equal to
            // false, so no event fires; Cast<object> lets the non-generic source go through the
            // helper check.
            if (ItemsSource?.Cast<object>().IsNullOrEmpty() == false) OnReloadItemRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
