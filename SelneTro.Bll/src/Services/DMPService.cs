using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.IO;
using System.IO.Compression;

namespace SelneTro.Bll.Services
{
    /// <summary>
    /// Crash dumps and logs: packs the log folder and records the device state.
    /// </summary>
    public class DMPService
    {
        #region Fields
        private readonly ILog _logger;
        #endregion

        #region Constructors
        public DMPService(ILog logger, IUserOperateData userOperate)
        {
            _logger = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Packs the .log, .dmp and .txt files of a folder into one zip inside it.
        /// </summary>
        public void Compress(string logPath)
        {
            try
            {
                if (string.IsNullOrEmpty(logPath) || !Directory.Exists(logPath))
                {
                    return;
                }
                var zipPath = Path.Combine(logPath, $"log_{DateTime.Now:yyyyMMddHHmmss}.zip");
                using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (var file in Directory.GetFiles(logPath))
                    {
                        var ext = Path.GetExtension(file).ToLowerInvariant();
                        if (ext == ".log" || ext == ".dmp" || ext == ".txt")
                        {
                            // Open shared: log4net may still hold the current log file.
                            using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (var target = zip.CreateEntry(Path.GetFileName(file)).Open())
                            {
                                source.CopyTo(target);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "DMPService.Compress failed", ex);
            }
        }

        /// <summary>
        /// At start: when the last run left dump files, packs the logs with them and removes the dumps.
        /// </summary>
        public void StartupCheckLog()
        {
            try
            {
                var logPath = PathUtils.LogPath;
                if (string.IsNullOrEmpty(logPath) || !Directory.Exists(logPath))
                {
                    return;
                }
                var dumps = Directory.GetFiles(logPath, "*.dmp");
                if (dumps.Length == 0)
                {
                    return;
                }
                _logger?.Log(LogType.Warn, $"Found {dumps.Length} dump file(s) of the last run");
                Compress(logPath);
                foreach (var dump in dumps)
                {
                    File.Delete(dump);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "DMPService.StartupCheckLog failed", ex);
            }
        }

        /// <summary>
        /// Writes the device state (system, processors, memory of the process) to the log.
        /// </summary>
        public void RecordDeviceInfoSyn()
        {
            _logger?.Log(LogType.Info, $"DeviceInfo OS={Environment.OSVersion} 64bit={Environment.Is64BitOperatingSystem} CPU={Environment.ProcessorCount} WorkingSet={Environment.WorkingSet} CLR={Environment.Version}");
        }
        #endregion
    }
}
