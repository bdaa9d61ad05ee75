/*
 * One-way binding converter that turns a colour string such as #ff112754 into a Brush with
 * BrushConverter, returning null for a null value.
 */
using System;
using System.Windows.Data;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    class StringToBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
             if (value != null)
             {
                var brushConverter = new System.Windows.Media.BrushConverter();
                return (brushConverter.ConvertFromString(value.ToString()) as System.Windows.Media.Brush);
             }
            return null;
        }

        /// <summary>
        /// Reverse conversion is not supported, so any binding using this converter must be
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
