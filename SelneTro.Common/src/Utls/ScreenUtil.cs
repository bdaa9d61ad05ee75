using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Screen sizes and DPI.
    /// </summary>
    public static class ScreenUtil
    {
        #region Methods
        /// <summary>
        /// DPI of the primary display (96 = 100 %).
        /// </summary>
        public static void GetSystemDPI(out double dpiX, out double dpiY)
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
            }
        }

        /// <summary>
        /// Pixel size of the largest screen; 1920x1080 when the screens can't be read.
        /// </summary>
        public static System.Drawing.Size GetScreenMaxBound(ILog logger)
        {
            var max = System.Drawing.Size.Empty;
            try
            {
                foreach (var screen in Screen.AllScreens)
                {
                    if (screen.Bounds.Width * screen.Bounds.Height > max.Width * max.Height)
                    {
                        max = screen.Bounds.Size;
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.Log(LogType.Error, "GetScreenMaxBound fail.", ex);
            }
            return max.IsEmpty ? new System.Drawing.Size(1920, 1080) : max;
        }

        /// <summary>
        /// Size, in WPF units, of the screen showing <paramref name="window"/>: its working area (without
        /// the task bar) or its full bounds.
        /// </summary>
        public static System.Windows.Size GetCurrentScreenSize(Window window, bool workArea)
        {
            var screen = window == null ? Screen.PrimaryScreen : Screen.FromHandle(new WindowInteropHelper(window).Handle);
            var area = workArea ? screen.WorkingArea : screen.Bounds;
            GetSystemDPI(out var dpiX, out var dpiY);
            return new System.Windows.Size(area.Width * 96 / dpiX, area.Height * 96 / dpiY);
        }
        #endregion
    }
}
