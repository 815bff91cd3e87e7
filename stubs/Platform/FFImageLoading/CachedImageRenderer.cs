/*
 * Part of the plain Android stand-in (see README): the image-loading library's Android renderer.
 * Init is what the app calls at start-up so the renderer is kept; headless, nothing is drawn and
 * there is nothing more to set up.
 */
namespace FFImageLoading.Forms.Droid
{
    public class CachedImageRenderer
    {
        public static void Init()
        {
        }
    }
}
