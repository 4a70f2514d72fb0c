// Stand-in for Android.Net.Uri (Mono.Android): a URI string and its scheme.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The part before the first ':', or null when there is none.
        /// </summary>
        public string Scheme
        {
            get
            {
                var colon = _text.IndexOf(':');
                return colon > 0 ? _text.Substring(0, colon) : null;
            }
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
