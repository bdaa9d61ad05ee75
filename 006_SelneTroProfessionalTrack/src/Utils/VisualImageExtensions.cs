using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelneTro.ProfessionalTrack.Utils
{
    /// <summary>
    /// Pictures of rendered elements (the guide shows a library item as the dragged image).
    /// </summary>
    internal static class VisualImageExtensions
    {
        /// <summary>
        /// The element as it is rendered now, at 96 dpi; null when it has no size yet.
        /// </summary>
        public static ImageSource CreateImage(this FrameworkElement element)
        {
            if (element == null || element.ActualWidth < 1 || element.ActualHeight < 1)
                return null;
            var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }
    }
}
