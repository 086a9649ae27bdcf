/*
 * Builds KeyValuePair<string, object> entries, either with a static call or as an extension on the
 * key, so "Name".PairedWith(x) equals Pairing.Of("Name", x).
 */
using System.Collections.Generic;

namespace SyreBex.Utils.Helpers
{
    public static class Pairing
    {
        public static KeyValuePair<string, object> Of(string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        public static KeyValuePair<string, object> PairedWith(this string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }
    }
}
