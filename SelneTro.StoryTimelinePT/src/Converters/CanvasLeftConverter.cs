/*
 * Turns a frame number into a canvas left offset and back again. The TrackTimeTick passed as the
 * converter parameter supplies the frames per unit and the left margin.
 */
using System;
using System.Windows.Data;

using SelneTro.StoryTimelinePT.Controls.Track;

namespace SelneTro.StoryTimelinePT.Converters
{
    public class CanvasLeftConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int frameConvert;
            // Any value that is not an int gives 0, as does a missing tick.
            if (value is int frame)
            {
                frameConvert = frame;
            }
            else
            {
                return 0d;
            }

            var timeTick = parameter as TrackTimeTick;
            if (timeTick is null)
            {
                return 0d;
            }
            // Guards the division below, which would otherwise divide by zero.
            if (timeTick.FramePerUnit == 0)
            {
                return 0d;
            }

            // Example: frame 100, FramePerUnit 4 and margin 10 give 100 / 4 + 10 = 35.
            var left = frameConvert / timeTick.FramePerUnit + timeTick.TimeTickMarginLeft;

            return left;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left;
            if (value is double l)
            {
                left = l;
            }
            else
            {
                return 0d;
            }

            var timeTick = parameter as TrackTimeTick;
            if (timeTick is null)
            {
                return 0d;
            }

            // Inverse of Convert: left 35, margin 10 and FramePerUnit 4 give (35 - 10) * 4 = 100.
            // It multiplies, so no zero check is needed.
            var frame = (left - timeTick.TimeTickMarginLeft) * timeTick.FramePerUnit;
            return frame;
        }
    }
}
