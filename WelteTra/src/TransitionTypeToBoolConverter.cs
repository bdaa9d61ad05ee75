/*
 * Converts between a TransitionType value and a bool for bindings where each control stands for
 * one type given as the converter parameter.
 */
using SelneTro.Models.Model.EnumType;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra
{
    /// <summary>
    /// 补充转场类型与布尔值转换
    /// </summary>
    public class TransitionTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }
            // Both sides are parsed from ToString text, so the enum value and a string parameter
            // with the same member name compare equal; text that parses as neither gives false.
            if (Enum.TryParse(value.ToString(), out TransitionType type) && Enum.TryParse(parameter.ToString(), out TransitionType parameterType))
            {
                return type == parameterType;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return Binding.DoNothing;
            }
            // Only true writes back; false leaves the source unchanged, so unchecking one control
            // does not clear the selected type.
            if (!(bool)value)
            {
                return Binding.DoNothing;
            }
            // Enum.Parse throws when the parameter is not a TransitionType name or number.
            return Enum.Parse(typeof(TransitionType), parameter.ToString());
        }
    }
}
