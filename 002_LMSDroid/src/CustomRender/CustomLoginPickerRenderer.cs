/*
 * Styles an ExtendedPicker's native control with white text, a grey hint and plain text input. It
 * applies the element's font size when attached and again whenever FontSize changes. Each size
 * change is followed by the base class's RedrawPicker.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using LMS.Views.CustomViews;
using LMS.Droid.CustomRender;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedPicker), typeof(CustomLoginPickerRenderer))]

namespace LMS.Droid.CustomRender
{
    public class CustomLoginPickerRenderer : CustomPickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedPicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetTextColor(Color.White);
                Control.SetHintTextColor(Color.Rgb(169, 169, 169));
                Control.InputType = InputTypes.ClassText;
                // Colours and input type are already set at this point; only the size depends on
                // the element.
                if (Element == null)
                    return;

                // The picker's FontSize is a whole number, and the native TextSize takes it in scaled
                // pixels, so 14 becomes 14 sp.
                Control.TextSize = Element.FontSize;
                RedrawPicker();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only FontSize changes are handled here; colours and input type are set once, when
            // the element is attached.
            if (e.PropertyName == ExtendedPicker.FontSizeProperty.PropertyName)
            {
                if (Element == null)
                    return;

                Control.TextSize = Element.FontSize;
                RedrawPicker();
            }
        }
    }
}
