/*
 * Converts sizes in physical pixels at the system DPI to WPF device-independent units, where 96
 * units make one inch, reading ScreenUtil.GetSystemDPI on each call.
 */
using SelneTro.Common.Utls;

namespace SelneTro.StoryTimelinePT.Helper
{
    public static class DpiUtil
    {
        /// <summary>
        /// 由windows form的宽度转换为wpf的宽度
        /// </summary>
        public static double ConvertToWpfWidth(double width)
        {
            ScreenUtil.GetSystemDPI(out var dpiX, out _);
            // Example: at 144 DPI, 300 pixels become 300 / 144 * 96 = 200 units.
            return width / dpiX * 96;
        }

        /// <summary>
        /// 由windows form的高度转换为wpf的高度
        /// </summary>
        public static double ConvertToWpfHeight(double height)
        {
            ScreenUtil.GetSystemDPI(out _, out var dpiY);
            return height / dpiY * 96;
        }
    }
}
