using System;

namespace SelneTro.LogFactory.ITF
{
    /// <summary>
    /// The program's logger, registered once by the back end and resolved by every part.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Writes one line of the given kind, with the exception when there is one.
        /// </summary>
        void Log(LogType logType, string message, Exception exception = null);
    }
}
