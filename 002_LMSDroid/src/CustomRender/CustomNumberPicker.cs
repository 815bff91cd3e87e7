/*
 * Gives the text fields of every NumberPicker of this type one shared text size.
 * InitializeTextSize stores the size in a static field, and each AddView overload applies it to
 * every EditText child as that child is attached. The size must therefore be set before a picker
 * is created, because fields added earlier keep their size, and the value is shared by all
 * instances. The constructors only pass their arguments to NumberPicker, including the
 * handle-based one the Xamarin runtime uses to wrap an existing Java object.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using IViewParent = Android.Views.IViewParent;

namespace LMS.Droid.CustomRender
{
    /// <summary>
    /// Класс для кастомного NumberPicker в сообщениях.
    /// </summary>
    class CustomNumberPicker : NumberPicker
    {
        /// <summary>
        /// Stays 0 until InitializeTextSize is called.
        /// </summary>
        private static int _textSize;

        public CustomNumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public CustomNumberPicker(Context context) : base(context)
        {

        }

        public CustomNumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public CustomNumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        public CustomNumberPicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public static void InitializeTextSize(int fontSize)
        {
            _textSize = fontSize;
        }

        /// <summary>
        /// Each overload calls the base first, so the child is attached before it is resized.
        /// </summary>
        public override void AddView(global::Android.Views.View child)
        {
            base.AddView(child);
            UpdateView(child);
        }

        public override void AddView(global::Android.Views.View child, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, @params);
            UpdateView(child);
        }

        public override void AddView(global::Android.Views.View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            UpdateView(child);
        }

        private void UpdateView(global::Android.Views.View view)
        {
            // Only EditText children are resized, in scaled pixels; other children are left as
            // they are.
            if (view is EditText textField)
            {
                textField.TextSize = _textSize;
            }
        }
    }
}
