/*
 * Part of the plain Android stand-in (see README): Java's I/O failure, the base of UnknownHostException.
 */
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}
