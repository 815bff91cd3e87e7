/*
 * Builds the start page from its generated layout through InitializeComponent, and holds fields
 * for a cached background image, a site picker and entries for login, URL and password.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

using LMS.Views.CustomViews;

namespace LMS.Views
{
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Font size of the site picker
        /// </summary>
        private const int LargeFontSize = 18;

        private CachedImage LoginBackgroundImage;
        private ExtendedEntry LoginEntry;
        private ExtendedPicker UrlPicker;
        private ExtendedEntry UrlEntry;
        private ExtendedEntry PasswordEntry;

        public StartPage()
        {
            InitializeComponent();
        }
    }
}
