// Stand-in for Microsoft.QueryStringDotNET.QueryString (the QueryString.NET package, not served
// here): name/value pairs written as a URL-encoded query string, as the toast arguments use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _pairs = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            _pairs.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// The value of the first pair with this name; null when there is none.
        /// </summary>
        public string this[string name]
        {
            get { return _pairs.FirstOrDefault(p => p.Key == name).Value; }
        }

        public static QueryString Parse(string queryString)
        {
            var result = new QueryString();
            foreach (var part in (queryString ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = part.IndexOf('=');
                result.Add(Uri.UnescapeDataString(index < 0 ? part : part.Substring(0, index)),
                    index < 0 ? null : Uri.UnescapeDataString(part.Substring(index + 1)));
            }
            return result;
        }

        public override string ToString()
        {
            return string.Join("&", _pairs.Select(p => Uri.EscapeDataString(p.Key) +
                (p.Value == null ? "" : "=" + Uri.EscapeDataString(p.Value))));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
