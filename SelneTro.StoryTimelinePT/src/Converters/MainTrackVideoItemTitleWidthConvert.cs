/*
 * Works out the width left for a video track item's title. The icon slots take 24 each and the
 * play-time label takes 17, and the result is never below 0.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using SelneTro.StoryTimelinePT.Models.TrackItem;


namespace SelneTro.StoryTimelinePT.Converters
{
    public class MainTrackVideoItemTitleWidthConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var outerWidth = values[0];
            var border = values[1] as Border;
            if (border?.DataContext is VideoTrackItemModel trackItemParam)
            {
                // Counting starts at one, so a video item always reserves one 24-wide slot even
                // with no effects, motions or filters.
                int itemIconCount = 1;
                if (trackItemParam.Effects.Count > 0) itemIconCount++;

                if (trackItemParam.Motions.Count > 0) itemIconCount++;

                if (trackItemParam.Filters.Count > 0) itemIconCount++;

                if (outerWidth is double)
                {
                    var itemWidthDouble = (double)outerWidth;
                    double itemIconWidth = itemIconCount * 24; //icon width + margin
                    double playtimeW = 17;
                    // Example: width 200 with only filters gives 2 icons, so 200 - 48 - 17 = 135;
                    // a width of 50 would clamp to 0.
                    var width = Math.Max(0, itemWidthDouble - itemIconWidth - playtimeW);
                    
                    return width;
                }
             
            }
            // Returns 300 when values[1] is not a Border over a VideoTrackItemModel or the width
            // is not a double.
            return 300;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
