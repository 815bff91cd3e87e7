/*
 * Replaces the toolbar navigation button's behavior in the Xamarin.Forms AppCompat navigation
 * renderer. On the root page with no modal pages, the button toggles the side menu. Anywhere else,
 * it sends a back press. The base renderer's private toolbar is read by reflection after every
 * layout and configuration change, and this renderer is attached as its navigation click listener
 * once the previous toolbar has been detached. Dispose detaches the listener once.
 */
using System;
using System.Reflection;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using LMS.Helpers;
using LMS.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using NavigationPageRenderer = Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(LMS.Droid.CustomRender.NavigationPageRendererHack))]

namespace LMS.Droid.CustomRender
{
    public class NavigationPageRendererHack : NavigationPageRenderer, View.IOnClickListener
    {
        /// <summary>
        /// Resolved once in the static constructor from the base class's private "_toolbar" field
        /// and shared by all instances.
        /// </summary>
        private static readonly FieldInfo ToolbarFieldInfo;
        private bool _disposed;

        /// <summary>
        /// Toolbar that currently has this renderer as its navigation click listener, or null while
        /// detached.
        /// </summary>
        private Toolbar _toolbar;

        static NavigationPageRendererHack()
        {
            ToolbarFieldInfo = typeof(NavigationPageRenderer).GetField("_toolbar", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        public void OnClick(View v)
        {
            if (Element == null)
            {
                return;
            }

            // Root case: at most one page on the stack and no modal pages. A stack of 1 with no
            // modals toggles the menu, and a stack of 2 goes back.
            if (Element.Navigation.NavigationStack != null && Element.Navigation.NavigationStack.Count <= 1 && Element.Navigation.ModalStack.IsNullOrEmpty())
            {
                var masterDetail = Xamarin.Forms.Application.Current.MainPage as MasterDetailPage;
                if (masterDetail != null)
                {
                    // Flips the menu open or closed, and does nothing when the main page is not a
                    // MasterDetailPage.
                    masterDetail.IsPresented = !masterDetail.IsPresented;
                }
            }
            else
            {
                // Lets Forms navigation handle the press as it would a hardware back button.
                Element.SendBackButtonPressed();
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Re-attaches on every layout so the listener follows whichever toolbar the base field
            // holds at that moment.
            UpdateToolbarInstance();
        }

        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            UpdateToolbarInstance();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                // Set before detaching so that repeated Dispose calls skip the detach.
                _disposed = true;
                RemoveToolbarInstance();

            }

            base.Dispose(disposing);
        }

        private void UpdateToolbarInstance()
        {
            // Detaching first stops a toolbar the base renderer has replaced from still calling
            // into this renderer.
            RemoveToolbarInstance();
            GetToolbarInstance();
        }

        private void GetToolbarInstance()
        {
            _toolbar = (Toolbar)ToolbarFieldInfo.GetValue(this);
            // Replaces the toolbar's navigation click handling with OnClick.
            _toolbar.SetNavigationOnClickListener(this);
        }

        private void RemoveToolbarInstance()
        {
            if (_toolbar != null)
            {
                _toolbar.SetNavigationOnClickListener(null);
                _toolbar = null;
            }
        }
    }
}
