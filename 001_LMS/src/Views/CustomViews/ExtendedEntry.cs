/*
 * An entry whose border can be hidden and whose placeholder text has its own colour; the platform
 * renderer reads both. The login and URL validator behaviours attach to it.
 */
using Xamarin.Forms;

namespace LMS.Views.CustomViews
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder),
            typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create(nameof(PlaceholderTextColor),
            typeof(Color), typeof(ExtendedEntry), Color.Default);

        /// <summary>
        /// Whether the platform draws the entry's border
        /// </summary>
        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        /// <summary>
        /// Colour of the placeholder text
        /// </summary>
        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }
    }
}
