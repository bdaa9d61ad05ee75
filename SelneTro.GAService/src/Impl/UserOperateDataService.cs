using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.GAService.Impl
{
    /// <summary>
    /// Keeps the user's recent operations (written to the log and a local command list) and sends
    /// them with the crash package to the analytics service.
    /// </summary>
    public class UserOperateDataService : IUserOperateData
    {
        #region fields
        private const int MaxCommands = 200;
        private readonly ILog _logger;
        private readonly List<string> _commands = new List<string>();
        /// <summary>
        /// Every read or write of _commands goes through this lock.
        /// </summary>
        private readonly object _lock = new object();
        #endregion

        public UserOperateDataService(ILog logger)
        {
            _logger = logger;
        }

        #region IUserOperateData
        public void GeneralOperate(string operateType, string content, bool isWriteLog = true)
        {
            // With isWriteLog false, the entry still goes to the command list but not to the log.
            Add($"{operateType}\t{content}", isWriteLog);
        }

        public void MeterialOperate(string logType, string materialName, string command, string content)
        {
            Add($"{logType}\t{command}\t{materialName}\t{content}", true);
        }

        public void SourceMateriaOperate(string command, string name, string format, string size, string resolution, object fpsLength, string content, MaterialModel material)
        {
            Add($"{command}\t{content}{name}\t{format}\t{size}\t{resolution}\t{fpsLength}", true);
        }

        public void ClearCommandList()
        {
            lock (_lock)
            {
                _commands.Clear();
            }
        }

        /// <summary>
        /// Writes the command list into the log folder and sends it, with the newest log package
        /// (made by DMPService.Compress), to the analytics service.
        /// </summary>
        public void UploadCrashFile()
        {
            try
            {
                string listPath = Path.Combine(PathUtils.LogPath, "commands.txt");
                lock (_lock)
                {
                    // The list is written under the lock so the file is a consistent snapshot. The
                    // file is overwritten on each call.
                    File.WriteAllLines(listPath, _commands);
                }
                // A fresh RecordGAImpl reads gaServerUrl again. Without that setting, both uploads
                // return without sending.
                var recordGA = new RecordGAImpl(_logger);
                recordGA.UploadFile(listPath);
                // Only the newest log_*.zip by last write time is sent. If there is none, only the
                // command list goes.
                var package = Directory.GetFiles(PathUtils.LogPath, "log_*.zip").OrderByDescending(File.GetLastWriteTime).FirstOrDefault();
                if (package != null)
                {
                    recordGA.UploadFile(package);
                }
            }
            catch (Exception ex)
            {
                // Errors such as IO failures are logged, not rethrown, so the caller keeps going.
                _logger?.Log(LogType.Error, "upload crash file fail.", ex);
            }
        }
        #endregion

        private void Add(string line, bool isWriteLog)
        {
            if (isWriteLog)
            {
                _logger?.Log(LogType.Info, line);
            }
            lock (_lock)
            {
                // Each entry is prefixed with the local time of day, without a date.
                _commands.Add($"{DateTime.Now:HH:mm:ss}\t{line}");
                // The oldest entry is dropped once the count passes MaxCommands, so the list holds
                // at most the latest 200 entries.
                if (_commands.Count > MaxCommands)
                {
                    _commands.RemoveAt(0);
                }
            }
        }
    }
}
