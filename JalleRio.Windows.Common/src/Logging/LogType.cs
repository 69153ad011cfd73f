namespace JalleRio.Windows.Logging
{
    /// <summary>
    /// The kind of a line in the program's log.
    /// </summary>
    public enum LogType
    {
        StructuredLog,
        Diagnostics,
        FlowActionLog_V2
    }
}
