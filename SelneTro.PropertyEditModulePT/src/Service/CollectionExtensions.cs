/*
 * Small string helpers. One looks up a dictionary value with a fallback, one strips quotes from a
 * font family and wraps it in single quotes, and one turns an empty or "normal" line height into
 * "1.2".
 */
using System.Collections.Generic;

namespace SelneTro.PropertyEditModulePT.Service
{
    public static class CollectionExtensions
    {
        public static string GetValueOrDefault(this IReadOnlyDictionary<string, string> dictionary, string key,
            string defaultValue)
        {
            // A null dictionary yields null, not defaultValue.
            if (dictionary == null)
            {
                return null;
            }

            if (!dictionary.TryGetValue(key, out var value))
            {
                return defaultValue;
            }

            return value;
        }

        public static string EncodeFontFamily(this string fontFamily)
        {
            if (!string.IsNullOrEmpty(fontFamily))
            {
                fontFamily = fontFamily.Replace("'", "");
                fontFamily = fontFamily.Replace("\"", "");
                // Example: "Arial" and "'Arial'" both become 'Arial'; null or empty input is
                // returned unchanged.
                fontFamily = $"'{fontFamily}'";
            }

            return fontFamily;
        }

        public static string LineHeightNormalTo12(this string lineHeight)
        {
            if (string.IsNullOrEmpty(lineHeight) || lineHeight == "normal")
            {
                return "1.2";
            }

            return lineHeight;
        }
    }
}
