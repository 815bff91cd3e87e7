/*
 * Part of the plain Android stand-in (see README): an activity's saved state. The launcher starts
 * with none (null); nothing is kept in it.
 */
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
