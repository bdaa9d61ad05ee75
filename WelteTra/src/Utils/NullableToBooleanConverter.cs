/*
 * Maps a bound nullable bool to a plain bool, turning null or any non-bool value into false. It
 * works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra.Utils
{
    public class NullableToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for non-bool input instead of throwing.
            bool? v = value as bool?;
            return v != null ? v.Value : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
