using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelneTro.Controls
{
    /// <summary>
    /// Pictures of elements, e.g. a button shown again in a guide tip.
    /// </summary>
    public static class VisualImageExtensions
    {
        /// <summary>
        /// A picture of <paramref name="element"/> as it is drawn now; null before it has a size.
        /// </summary>
        public static ImageSource CreateImage(this FrameworkElement element)
        {
            if (element == null || element.ActualWidth < 1 || element.ActualHeight < 1)
            {
                return null;
            }
            var dpi = VisualTreeHelper.GetDpi(element);
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(element.ActualWidth * dpi.DpiScaleX), (int)Math.Ceiling(element.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
