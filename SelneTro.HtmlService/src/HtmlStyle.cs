/*
 * Treats an inline CSS style as an ordered list of key/value pairs: Parse splits it, Get and Set
 * read and write entries, and ToText joins it back. Number and Function pull numbers out of
 * lengths and transform functions. The color helpers convert between CSS color syntax and WPF's
 * #AARRGGBB strings through ColorConverter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace SelneTro.HtmlService
{
    /// <summary>
    /// CSS helpers: an inline style as an ordered key/value list, lengths and colors.
    /// </summary>
    internal static class HtmlStyle
    {
        public static List<KeyValuePair<string, string>> Parse(string style)
        {
            // Splits on ';' and then on the first ':' only, so "background:url(a:b)" keeps its
            // whole value. Keys are trimmed and lower-cased, values only trimmed; pieces without a
            // colon or with an empty key are dropped, and duplicate keys stay in order. Example:
            // "Color: red; ;top:5px" gives color=red, top=5px.
            return (style ?? string.Empty).Split(';')
                .Select(p => p.Split(new[] { ':' }, 2))
                .Where(p => p.Length == 2 && p[0].Trim().Length > 0)
                .Select(p => new KeyValuePair<string, string>(p[0].Trim().ToLowerInvariant(), p[1].Trim()))
                .ToList();
        }

        public static string Get(this List<KeyValuePair<string, string>> style, string key, string fallback = null)
        {
            // The last match wins, as a later declaration does in CSS. A default pair has a null
            // Key, which signals that nothing matched.
            var found = style.LastOrDefault(p => p.Key == key);
            return found.Key == null ? fallback : found.Value;
        }

        /// <summary>Sets a property, keeping its place when it is there already.</summary>
        public static void Set(this List<KeyValuePair<string, string>> style, string key, string value)
        {
            // Only the first entry with the key is replaced. Later duplicates stay, and Get still
            // returns the last of them.
            int index = style.FindIndex(p => p.Key == key);
            var pair = new KeyValuePair<string, string>(key, value);
            if (index < 0)
            {
                style.Add(pair);
            }
            else
            {
                style[index] = pair;
            }
        }

        public static string ToText(this List<KeyValuePair<string, string>> style)
        {
            // Joined with ';' and no trailing separator, so parsing the result gives the same
            // pairs back.
            return string.Join(";", style.Select(p => p.Key + ":" + p.Value));
        }

        /// <summary>Number of a length or angle ("12px", "50%", "30deg"); 0 when there is none.</summary>
        public static double Number(string value)
        {
            // Takes the first signed decimal and ignores the unit and any later numbers. "-12.5px"
            // gives -12.5, "scale(1.2, 1.5)" gives 1.2, and "auto" gives 0. Exponents and a
            // leading '+' are not read.
            var match = Regex.Match(value ?? string.Empty, @"-?\d+(\.\d+)?");
            return match.Success ? double.Parse(match.Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>Numbers inside "name(...)" of a transform, e.g. scale(1.2, 1.5).</summary>
        public static double[] Function(string transform, string name)
        {
            // name is used as a regex, so "rgba?" matches both rgb( and rgba(. Example:
            // "rotate(30deg) scale(2)" with "scale" gives [2]. No match gives an empty array.
            var match = Regex.Match(transform ?? string.Empty, name + @"\(([^)]*)\)");
            return match.Success ? match.Groups[1].Value.Split(',').Select(Number).ToArray() : new double[0];
        }

        public static string Format(double value)
        {
            // Rounds to four decimals and uses the invariant culture, so the decimal separator is
            // a dot in every locale.
            return Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>CSS color (#rgb, #rrggbb, rgb(), rgba(), name) to XAML #AARRGGBB.</summary>
        public static string ToXamlColor(string css)
        {
            if (string.IsNullOrWhiteSpace(css))
            {
                return null;
            }
            var rgba = Function(css, "rgba?");
            if (rgba.Length >= 3)
            {
                // Alpha is a 0–1 fraction in CSS and defaults to 1. rgba(255, 0, 0, 0.5) gives 0.5
                // × 255 = 127.5, which rounds to 128, so "#80FF0000".
                byte alpha = (byte)Math.Round((rgba.Length > 3 ? rgba[3] : 1) * 255);
                return Color.FromArgb(alpha, (byte)rgba[0], (byte)rgba[1], (byte)rgba[2]).ToString();
            }
            try
            {
                // Hex forms and color names go to WPF's ColorConverter; any format it rejects
                // yields null.
                return ((Color)ColorConverter.ConvertFromString(css.Trim())).ToString();
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>XAML color (#AARRGGBB or name) to CSS rgba().</summary>
        public static string ToCssColor(string xaml)
        {
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(xaml);
                // Alpha goes out as a fraction: A = 128 gives 128 / 255, which Format rounds to
                // 0.502.
                return $"rgba({color.R}, {color.G}, {color.B}, {Format(color.A / 255.0)})";
            }
            catch (Exception)
            {
                // Any failure of the conversion gives null instead of an exception.
                return null;
            }
        }
    }
}
