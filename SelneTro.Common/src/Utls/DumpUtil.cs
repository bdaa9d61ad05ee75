using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Writes a minidump of this process into the log folder (sent with the logs).
    /// </summary>
    public static class DumpUtil
    {
        private const int MiniDumpWithDataSegs = 0x1;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr process, int processId, IntPtr file, int dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Writes "&lt;time&gt;.dmp" into <see cref="PathUtils.LogPath"/>.
        /// </summary>
        public static void RecordDump()
        {
            var path = Path.Combine(PathUtils.LogPath, $"{DateTime.Now:yyyyMMddHHmmss}.dmp");
            using (var process = Process.GetCurrentProcess())
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                MiniDumpWriteDump(process.Handle, process.Id, stream.SafeFileHandle.DangerousGetHandle(),
                    MiniDumpWithDataSegs, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
