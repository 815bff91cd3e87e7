/*
 * Part of the plain Android stand-in (see README): the input types of a text field.
 */
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2
    }
}
