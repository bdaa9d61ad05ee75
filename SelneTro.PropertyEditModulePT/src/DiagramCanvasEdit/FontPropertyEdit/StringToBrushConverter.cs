/*
 * A one-way WPF binding converter that turns a value's string form, such as a color name or
 * "#FF0000", into a Brush through BrushConverter, and turns null into null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    public class StringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                BrushConverter converter = new BrushConverter();
                // A string that BrushConverter cannot parse makes it throw here instead of
                // returning a value.
                return (Brush)converter.ConvertFromString(value.ToString());
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported, so this converter only works in one-way bindings.
            throw new NotSupportedException();
        }
    }
}
