namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "status" field; the member name is what gets written.
    /// </summary>
    public enum StatusLogFieldValues
    {
        start,
        Started,
        Attempt,
        Wait,
        Success,
        Succeed,
        Succeeded,
        Fail,
        Failed,
        Failure,
        Error,
        Cancel,
        Canceled
    }
}
