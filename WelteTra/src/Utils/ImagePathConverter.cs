/*
 * Turns a bound file path into an image source at the size given by Width and Height. It returns
 * null when the value is null, unset, empty or names no existing file, or when loading throws.
 * Width and Height are write-only and are set on the converter instance.
 */
using SelneTro.Common.Utls;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace WelteTra.Utils
{
    class ImagePathConverter : IValueConverter
    {
        public int? Width
        {
            set
            {
                this._width = value;
            }
        }

        public int? Height
        {
            set
            {
                this._height = value;
            }
        }

        private int? _width;
        private int? _height;

        public object Convert(object value, Type targetType, object parameter, CultureInfo
        culture)
        {
            if (null != value && value != System.Windows.DependencyProperty.UnsetValue && !string.IsNullOrEmpty((string)value))
            {
                try
                {
                    string _path = (string)value;

                    if (File.Exists(_path))
                    {
                        // Both Width and Height must be set. Reading Value on an unset one throws
                        // InvalidOperationException, which the catch writes to the console before
                        // the method returns null.
                        return ImageSourceUtil.GetImageSource(_path, _width.Value, _height.Value);
                    }
                }
                catch (Exception err)
                {
                    Console.WriteLine(err);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
