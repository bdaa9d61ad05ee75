/*
 * Formats a byte count as text with a unit letter, stepping by 1024, for one-way display.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra.Utils
{
    /// <summary>
    /// 转换显示的字节单位
    /// </summary>
    public class IntToSizeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == value)
            {
                // A null value shows as "0 M", not in bytes.
                return "0 " + "M";
            }
            else
            {
                // The value's text must be a whole number. long.Parse throws for anything else,
                // for example "1.5".
                long size = long.Parse(value.ToString());
                return GetFileSize(size);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Picks the first unit whose upper bound the size is below, dividing by the matching power
        /// of 1024. For example, 1536 is at least 1024 but below 1024², so it prints 1536/1024 as
        /// "1.50 K". Sizes below 1024 print as whole bytes, such as "512 B", and anything from
        /// 1024⁴ up uses T.
        /// </summary>
        private string GetFileSize(long size)
        {
            double Kb = 1024;
            if (size < Kb)
            {
                return size.ToString() + " B";
            }
            else if (size < Math.Pow(Kb, 2))
            {
                return (size / Kb).ToString("f2") + " K";
            }
            else if (size < Math.Pow(Kb, 3))
            {
                return (size / Math.Pow(Kb, 2)).ToString("f2") + " M";
            }
            else if (size < Math.Pow(Kb, 4))
            {
                return (size / Math.Pow(Kb, 3)).ToString("f2") + " G";
            }
            else
            {
                return (size / Math.Pow(Kb, 4)).ToString("f2") + " T";
            }
        }
    }
}
