using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Copies what a window shows on screen, e.g. the native player's picture.
    /// </summary>
    public static class CaptureImageUtil
    {
        #region Native
        private const int SRCCOPY = 0x00CC0020;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);
        #endregion

        /// <summary>
        /// A bitmap of the client area of window <paramref name="hWnd"/>, <paramref name="width"/> x <paramref name="height"/>.
        /// </summary>
        public static Bitmap CaptureControl(IntPtr hWnd, int width, int height)
        {
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (var graphics = Graphics.FromImage(bitmap))
            {
                IntPtr source = GetDC(hWnd);
                IntPtr target = graphics.GetHdc();
                try
                {
                    BitBlt(target, 0, 0, bitmap.Width, bitmap.Height, source, 0, 0, SRCCOPY);
                }
                finally
                {
                    graphics.ReleaseHdc(target);
                    ReleaseDC(hWnd, source);
                }
            }
            return bitmap;
        }
    }
}
