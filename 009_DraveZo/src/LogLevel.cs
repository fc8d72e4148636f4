namespace DraveZo
{
    /// <summary>
    /// Severity of a log line, most detailed first. The code base spells some levels two ways,
    /// so those names are aliases of one value.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 0,
        Trace = 1,
        Fine = 2,
        Debug = 3,
        DEBUG = Debug,
        Info = 4,
        Information = Info,
        Warning = 5,
        Warn = Warning,
        Error = 6,
        Critical = 7
    }
}
