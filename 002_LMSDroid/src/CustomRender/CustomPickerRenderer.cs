/*
 * Shows an ExtendedPicker as a text field holding the chosen item, or the picker's title as its
 * hint while nothing is chosen. RedrawPicker refreshes the field; it runs when the element is set,
 * when its items, selection or title change. A tap on the field opens a dialog with a
 * CustomNumberPicker whose fields take the picker's font size, and OK writes the chosen index back
 * to the picker.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Widget;
using LMS.Views.CustomViews;
using Xamarin.Forms.Platform.Android;
using Picker = Xamarin.Forms.Picker;

namespace LMS.Droid.CustomRender
{
    public class CustomPickerRenderer : ViewRenderer<ExtendedPicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedPicker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                ((INotifyCollectionChanged)e.OldElement.Items).CollectionChanged -= OnItemsChanged;
            }

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var textField = new EditText(Context);
                    textField.Click += OnPickerClick;
                    SetNativeControl(textField);
                }

                ((INotifyCollectionChanged)e.NewElement.Items).CollectionChanged += OnItemsChanged;
                RedrawPicker();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
            {
                RedrawPicker();
            }
        }

        protected void RedrawPicker()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            Control.Hint = Element.Title;
            Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : null;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RedrawPicker();
        }

        private void OnPickerClick(object sender, EventArgs e)
        {
            if (Element == null)
            {
                return;
            }

            var picker = Element;
            // The size is static in CustomNumberPicker, so it is set before the picker builds its fields.
            CustomNumberPicker.InitializeTextSize(picker.FontSize);
            var numberPicker = new CustomNumberPicker(Context)
            {
                MinValue = 0,
                MaxValue = Math.Max(picker.Items.Count - 1, 0),
                WrapSelectorWheel = false
            };
            numberPicker.SetDisplayedValues(picker.Items.ToArray());
            numberPicker.Value = Math.Max(picker.SelectedIndex, 0);

            new AlertDialog.Builder(Context)
                .SetTitle(picker.Title)
                .SetView(numberPicker)
                .SetNegativeButton("Cancel", (s, a) => { })
                .SetPositiveButton("OK", (s, a) => picker.SelectedIndex = numberPicker.Value)
                .Create()
                .Show();
        }
    }
}
