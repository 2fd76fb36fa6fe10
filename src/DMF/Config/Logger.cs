/*
 * Writes timestamped, levelled lines to the trace listeners and appends the same text to
 * ZvitClient.log in the user's temp folder. Every helper either prefixes a category or uses the
 * exception's full text, and all of them funnel into Write. There, a single lock keeps lines from
 * different threads whole and in the same order in both outputs.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DMF.Config
{
    /// <summary>Program log: every record goes to Trace and is appended to the log file.</summary>
    public static class Logger
    {
        private static readonly object _Lock = new object();

        private static readonly string _LogFile = Path.Combine(Path.GetTempPath(), "ZvitClient.log");

        public static void Write(LogLevel level, string msg, params object[] args)
        {
            // Format runs only when arguments are given, so a message that contains literal braces
            // but has no arguments is written as is.
            if (args.Length > 0)
                msg = string.Format(msg, args);
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, msg);
            lock (_Lock)
            {
                Trace.WriteLine(line);
                File.AppendAllText(_LogFile, line + Environment.NewLine);
            }
        }

        public static void LogTrace(string category, string msg, params object[] args)
        {
            // The message is formatted here and handed to Write with no arguments, so braces in
            // the category or in the formatted text are not parsed a second time.
            Write(LogLevel.Trace, category + ": " + (args.Length > 0 ? string.Format(msg, args) : msg));
        }

        public static void LogInfo(string category, string msg)
        {
            Write(LogLevel.Info, category + ": " + msg);
        }

        public static void LogError(string category, string msg)
        {
            Write(LogLevel.Error, category + ": " + msg);
        }

        public static void LogException(Exception ex)
        {
            Write(LogLevel.Error, ex.ToString());
        }

        public static void LogException(string category, Exception ex)
        {
            Write(LogLevel.Error, category + ": " + ex);
        }

        public static void LogException(string category, Exception ex, string info)
        {
            Write(LogLevel.Error, category + " (" + info + "): " + ex);
        }
    }
}
