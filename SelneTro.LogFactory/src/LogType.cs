namespace SelneTro.LogFactory
{
    /// <summary>
    /// The kind of a log line; the name is written in front of the message.
    /// </summary>
    public enum LogType
    {
        #region Levels
        Debug,
        DEBUG,
        Info,
        INFO,
        INF,
        Normal,
        正常流程,
        Success,
        File,
        PropertyEditor,
        Warn,
        WARN,
        Warning,
        Error,
        ERROR,
        尚未检查错误,
        Exception,
        Fatal,
        FATAL,
        CRASH
        #endregion
    }
}
