using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using ASM970.Lib.WriteLog;

namespace ASM970.monitor.WriteLog
{
    /// <summary>
    /// Log output of one monitor window.
    /// Each line goes to Log\ImageWindow_(window number).log beside the program and to Trace.
    /// </summary>
    public class ClsOutputLog
    {
        private static readonly object lockObj = new object();
        private readonly string logFolder;
        private readonly string logFile;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="monitorWindowNumber">Monitor window number</param>
        public ClsOutputLog(int monitorWindowNumber)
        {
            logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            logFile = Path.Combine(logFolder, "ImageWindow_" + monitorWindowNumber.ToString(CultureInfo.InvariantCulture) + ".log");
        }

        /// <summary>
        /// Writes one line "yyyy/MM/dd HH:mm:ss.fff [LEVEL] message" to the log file and to Trace.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="level">Log level</param>
        public void OutputLog(string message, LogLevel level)
        {
            string line = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                + " [" + getLevelName(level) + "] " + message;
            Trace.WriteLine(line);

            lock (lockObj)
            {
                try
                {
                    Directory.CreateDirectory(logFolder);
                    File.AppendAllText(logFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is not an error of the caller.
                }
                catch (UnauthorizedAccessException)
                {
                    // A log line that cannot be written is not an error of the caller.
                }
            }
        }

        /// <summary>
        /// One name for each level (the synonyms share a value).
        /// </summary>
        private static string getLevelName(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.TRACE:
                    return "TRACE";
                case LogLevel.DEBUG:
                    return "DEBUG";
                case LogLevel.INFO:
                    return "INFO";
                case LogLevel.ERROR:
                    return "ERROR";
                default:
                    return ((int)level).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
