using System;
using System.IO;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using SelneTro.Config.ITF;
using SelneTro.LogFactory.ITF;

namespace SelneTro.LogFactory.Impl.Log4Net
{
    /// <summary>
    /// Writes the log through log4net into a daily rolling file in the given log folder.
    /// </summary>
    public class Log4NetImpl : ILog
    {
        #region Fields
        private readonly log4net.ILog _logger;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates the log folder when missing and sets up a rolling file appender there.
        /// </summary>
        /// <param name="logPath">folder of the log files</param>
        /// <param name="config">the read-only settings of the install folder</param>
        public Log4NetImpl(string logPath, IReadonlyConfig config)
        {
            Directory.CreateDirectory(logPath);
            var repository = log4net.LogManager.CreateRepository(Guid.NewGuid().ToString());
            var layout = new PatternLayout("%date [%thread] %message%newline%exception");
            layout.ActivateOptions();
            var appender = new RollingFileAppender
            {
                File = Path.Combine(logPath, "log.txt"),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "yyyyMMdd",
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            appender.ActivateOptions();
            var hierarchy = (Hierarchy)repository;
            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
            _logger = log4net.LogManager.GetLogger(repository.Name, "SelneTro");
        }
        #endregion

        #region ILog
        /// <summary>
        /// Writes one line of the given kind; the error kinds go out at log4net's error level.
        /// </summary>
        public void Log(LogType logType, string message, Exception exception = null)
        {
            var text = "[" + logType + "] " + message;
            switch (logType)
            {
                case LogType.Error:
                case LogType.ERROR:
                case LogType.尚未检查错误:
                case LogType.Exception:
                case LogType.Fatal:
                case LogType.FATAL:
                case LogType.CRASH:
                    _logger.Error(text, exception);
                    break;
                case LogType.Warn:
                case LogType.WARN:
                case LogType.Warning:
                    _logger.Warn(text, exception);
                    break;
                case LogType.Debug:
                case LogType.DEBUG:
                    _logger.Debug(text, exception);
                    break;
                default:
                    _logger.Info(text, exception);
                    break;
            }
        }
        #endregion
    }
}
