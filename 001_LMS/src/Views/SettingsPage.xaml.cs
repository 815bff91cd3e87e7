/*
 * A settings page whose whole content comes from its markup.
 */
using Xamarin.Forms;

namespace LMS.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
