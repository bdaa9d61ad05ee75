using System.Runtime.InteropServices;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Network state of the machine.
    /// </summary>
    public static class InternetUtil
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reserved);

        /// <summary>
        /// Whether Windows reports a connection to the internet.
        /// </summary>
        public static bool IsConnectInternet()
        {
            try
            {
                return InternetGetConnectedState(out _, 0);
            }
            catch (System.Exception)
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
        }
    }
}
