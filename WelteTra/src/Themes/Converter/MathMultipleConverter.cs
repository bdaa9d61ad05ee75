/*
 * Multiplies the first two values of a multi-binding as doubles, for example "2.5" and 4 giving
 * 10.0. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra.Themes.Converter
{
    /// <summary>
    /// Description for MathMultipleConverter.
    /// </summary>
    public sealed class MathMultipleConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // If there are fewer than two values, or either of the first two is null,
            // Binding.DoNothing leaves the target unchanged. Any values after the second are
            // ignored.
            if (null == value || 2 > value.Length || null == value[0] || null == value[1])
            {
                return Binding.DoNothing;
            }

            double first, second;

            // Each value is parsed from its ToString text in the current culture. If either parse
            // fails, the result is the int 0 and not a double.
            if (!double.TryParse(value[0].ToString(), out first) || !double.TryParse(value[1].ToString(), out second))
            {
                return default(int);
            }

            return first * second;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
