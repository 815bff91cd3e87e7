/*
 * Part of the plain Android stand-in (see README): the device configuration a view is told about
 * when it changes.
 */
namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }
}
