/*
 * Part of the plain Android stand-in (see README): the widgets the renderers use. A text view keeps
 * its text, hint, colours, input type and size; a number picker shows one of its displayed values
 * and, as Android's does, builds its input field as a child when it is created.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public string Hint { get; set; }

        public float TextSize { get; set; } = 14;

        public InputTypes InputType { get; set; }

        public Color TextColor { get; private set; }

        public Color HintTextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;

        public void SetHintTextColor(Color color) => HintTextColor = color;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class NumberPicker : LinearLayout
    {
        private string[] _displayedValues;
        private int _value;

        protected NumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public NumberPicker(Context context) : this(context, null)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context)
        {
            AddView(new EditText(context));
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public int Value
        {
            get => _value;
            // Out-of-range values are clamped here even when WrapSelectorWheel is set, where
            // Android's picker wraps them round. Changing MinValue or MaxValue later leaves the
            // value unchanged here, while Android pulls it into the new range.
            set => _value = Math.Min(Math.Max(value, MinValue), MaxValue);
        }

        public bool WrapSelectorWheel { get; set; }

        public void SetDisplayedValues(string[] displayedValues) => _displayedValues = displayedValues;

        public string[] GetDisplayedValues() => _displayedValues;
    }
}
