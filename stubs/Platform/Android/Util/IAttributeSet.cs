/*
 * Part of the plain Android stand-in (see README): the XML attributes a view is inflated with.
 */
namespace Android.Util
{
    public interface IAttributeSet
    {
    }
}
