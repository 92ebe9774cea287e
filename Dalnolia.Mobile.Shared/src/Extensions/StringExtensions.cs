using System;
using System.Globalization;

namespace Dalnolia.Mobile.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        ///     Whether the text contains the filter, ignoring case and accents; an empty filter matches all.
        /// </summary>
        public static bool IgnoreCase(this string source, string filter)
        {
            if (string.IsNullOrEmpty(filter))
                return true;

            if (source == null)
                return false;

            return CultureInfo.InvariantCulture.CompareInfo.IndexOf(source, filter,
                       CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }
    }
}
