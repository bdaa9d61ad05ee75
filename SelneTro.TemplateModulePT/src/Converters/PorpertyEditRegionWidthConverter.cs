/*
 * Maps a bool to a grid row or column size. True gives a star size of 382, false collapses it to
 * zero pixels, and any other value leaves the target unchanged. Converting back never updates the
 * source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelneTro.TemplateModulePT.Converters
{
    public class PorpertyEditRegionWidthConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool) value;

                if (val)
                {
                    // A star value is proportional, so the real width depends on the other star
                    // sizes in the same grid.
                    return new GridLength(382, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }
            }

            return Binding.DoNothing;
        }
       
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }
}
