namespace AbLog.Commons.Enumerations
{
    /// <summary>
    /// Log levels in rising order; a log writes its own level and the ones above it.
    /// </summary>
    public enum AbLogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
