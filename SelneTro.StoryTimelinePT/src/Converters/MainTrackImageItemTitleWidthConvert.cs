/*
 * Works out the width left for an image track item's title. It takes the item's outer width and
 * subtracts 24 for each effect, motion or filter icon and 17 for the play-time label.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using SelneTro.StoryTimelinePT.Models.TrackItem;


namespace SelneTro.StoryTimelinePT.Converters
{
    public class MainTrackImageItemTitleWidthConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the outer width first and the Border whose DataContext is the item second;
            // an array shorter than two throws.
            var outerWidth = values[0];
            var border = values[1] as Border;
            if (border?.DataContext is ImageTrackItemModel trackItemParam)
            {
                int itemIconCount = 0;
                if (trackItemParam.Effects.Count > 0) itemIconCount++;

                if (trackItemParam.Motions.Count > 0) itemIconCount++;

                if (trackItemParam.Filters.Count > 0) itemIconCount++;

                if (outerWidth is double)
                {
                    var itemWidthDouble = (double)outerWidth;
                    // Example: width 200 with effects and motions but no filters gives 200 - 48 -
                    // 17 = 135. The Math.Max below keeps the result from going under 0.
                    double itemIconWidth = itemIconCount * 24; //icon width + margin
                    double playtimeW = 17;
                    var width = Math.Max(0, itemWidthDouble - itemIconWidth - playtimeW);

                    return width;
                }

            }
            // Returns 300 when the DataContext is not an ImageTrackItemModel or the width is not a
            // double.
            return 300;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
