/*
 * Part of the plain Android stand-in (see README): an address as Android parses it. Parse never
 * fails; Query is the decoded part between '?' and '#', or null when there is none.
 */
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Query
        {
            get
            {
                var start = _text.IndexOf('?');
                if (start < 0)
                {
                    return null;
                }
                var end = _text.IndexOf('#', start);
                var query = end < 0 ? _text.Substring(start + 1) : _text.Substring(start + 1, end - start - 1);
                return System.Uri.UnescapeDataString(query);
            }
        }

        public override string ToString() => _text;
    }
}
