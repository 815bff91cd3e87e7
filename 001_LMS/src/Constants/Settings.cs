/*
 * Holds the slide menu color as a mutable static field shared across the whole app.
 */
using Xamarin.Forms;

namespace LMS.Constants
{
	public static class Settings
	{
		public static Color SlideMenuColor = Color.FromHex("#2f2f2f");
	}
}
