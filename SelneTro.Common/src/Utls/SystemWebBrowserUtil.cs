using System.Diagnostics;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Opens pages in the user's default browser.
    /// </summary>
    public static class SystemWebBrowserUtil
    {
        /// <summary>
        /// Opens <paramref name="url"/>; an empty address is ignored.
        /// </summary>
        public static void Open(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
