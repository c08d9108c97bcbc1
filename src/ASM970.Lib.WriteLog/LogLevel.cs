namespace ASM970.Lib.WriteLog
{
    /// <summary>
    /// Level of a log line.
    /// The names come from three generations of the log library; the names of one level share one value.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>Trace of calls and events</summary>
        TRACE = 0,

        /// <summary>Debug information</summary>
        DEBUG = 1,
        /// <summary>Debug information (older name)</summary>
        LOG_LEVEL_DEBUG = DEBUG,

        /// <summary>Information</summary>
        INFO = 2,
        /// <summary>Information (older name)</summary>
        Info = INFO,
        /// <summary>Information (older name)</summary>
        INFORM = INFO,
        /// <summary>Information (older name)</summary>
        LOG_LEVEL_NORMAL = INFO,

        /// <summary>Error</summary>
        ERROR = 3,
    }
}
