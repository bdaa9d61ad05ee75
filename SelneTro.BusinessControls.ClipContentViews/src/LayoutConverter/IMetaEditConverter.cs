/*
 * Declares conversions between a canvas and meta sizes: a basic size, scale factors, display
 * rectangles built from percentage offsets, and the reverse mapping back to offsets and basic
 * values.
 */
using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.LayoutConverter
{
    interface IMetaEditConverter
    {
        Size GetBasicSize();
        Point GetScalePoint(Size canvasSize);
        Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint);
        Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint);
        Size ConverterToBasicSize(Size canvasSize, Size metaSize);
        Point ConverterToBasicPoint(Size canvasSize, Size metaSize, Size srcMetaSize);
    }
}
