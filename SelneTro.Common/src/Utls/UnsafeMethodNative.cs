using System;
using System.Runtime.InteropServices;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// user32 calls used to bring a running instance to the front.
    /// </summary>
    public static class UnsafeMethodNative
    {
        /// <summary>
        /// Activates the window <paramref name="hWnd"/> (as Alt+Tab does when <paramref name="fAltTab"/> is true).
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
