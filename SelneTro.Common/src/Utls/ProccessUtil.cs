using System;
using System.Runtime.InteropServices;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Ends a process through its native handle.
    /// </summary>
    public static class ProccessUtil
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool TerminateProcess(IntPtr hProcess, uint exitCode);

        /// <summary>
        /// Terminates the process whose handle is <paramref name="handle"/>.
        /// </summary>
        public static bool KillProccess(int handle)
        {
            return TerminateProcess(new IntPtr(handle), 0);
        }
    }
}
