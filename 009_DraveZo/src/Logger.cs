using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DraveZo
{
    /// <summary>
    /// Appends timestamped lines to a log file in the temp folder, one file per source named in
    /// Init (the process name until then). Lines below the current level are dropped; a failure to
    /// write never reaches the caller.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static string _logFile;
        private static LogLevel _minLevel = LogLevel.Info;

        private static string LogFile
        {
            get { return _logFile ?? (_logFile = PathFor(Process.GetCurrentProcess().ProcessName)); }
        }

        /// <summary>
        /// Names the log after the source. The switch "-logall" in the arguments lowers the level
        /// so that every line is written.
        /// </summary>
        public static void Init(string source, string args)
        {
            _logFile = PathFor(source);
            _minLevel = (args != null && args.IndexOf("-logall", StringComparison.OrdinalIgnoreCase) >= 0) ? LogLevel.Verbose : LogLevel.Info;
        }

        /// <summary>
        /// The message is a format string only when arguments follow it, so text holding braces
        /// (a stack trace, say) can be logged as is.
        /// </summary>
        public static void Log(LogLevel level, string source, string format, params object[] args)
        {
            if (level < _minLevel)
                return;

            string message = format;
            if (args != null && args.Length > 0)
            {
                try { message = string.Format(format, args); }
                catch (FormatException) { }
            }
            Write(level, source, message);
        }

        public static void LogException(string source, Exception ex)
        {
            Write(LogLevel.Error, source, ex == null ? "(null exception)" : ex.ToString());
        }

        private static void Write(LogLevel level, string source, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, LevelName(level), source, message);
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(LogFile, line + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception) { }
            }
        }

        private static string LevelName(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Verbose: return "VERBOSE";
                case LogLevel.Trace: return "TRACE";
                case LogLevel.Fine: return "FINE";
                case LogLevel.Debug: return "DEBUG";
                case LogLevel.Info: return "INFO";
                case LogLevel.Warning: return "WARNING";
                case LogLevel.Error: return "ERROR";
                default: return "CRITICAL";
            }
        }

        private static string PathFor(string source)
        {
            string name = string.IsNullOrEmpty(source) ? "DraveZo" : source;
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(Path.GetTempPath(), name + ".log");
        }
    }
}
