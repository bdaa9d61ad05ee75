using System;
using System.Windows;
using System.Windows.Interop;

namespace SelneTro.GuideService.Interfaces
{
    /// <summary>
    /// Tells when the user has finished moving or sizing a window (WM_EXITSIZEMOVE).
    /// </summary>
    public static class ResizeEndHook
    {
        private const int WmEnterSizeMove = 0x0231;
        private const int WmExitSizeMove = 0x0232;

        /// <summary>True while a window is being sized or moved.</summary>
        public static bool WindowWasResized { get; private set; }

        /// <summary>Calls onResizeEnd each time a sizing of the window ends.</summary>
        public static void AddHook(Window window, Action onResizeEnd)
        {
            var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            source?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == WmEnterSizeMove)
                {
                    WindowWasResized = true;
                }
                else if (msg == WmExitSizeMove)
                {
                    WindowWasResized = false;
                    onResizeEnd?.Invoke();
                }
                return IntPtr.Zero;
            });
        }
    }
}
