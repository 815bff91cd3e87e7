/*
 * Lets markup and code look up a localized text by its resource key, in the culture the app has
 * chosen.
 */
using System;
using LMS.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LMS.Helpers
{
    /// <summary>
    /// Gives the AppResources string named by Text, in AppResources.Culture.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            // A key that is not found gives null from GetString, so the target shows no text.
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
