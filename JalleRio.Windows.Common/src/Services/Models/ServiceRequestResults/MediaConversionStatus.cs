namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The state of a media conversion job; the backend sends the names.
    /// </summary>
    public enum MediaConversionStatus
    {
        RUNNING,
        FINISHED,
        FAILED
    }
}
