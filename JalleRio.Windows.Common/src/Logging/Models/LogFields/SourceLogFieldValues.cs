namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "source" field; the member name is what gets written.
    /// </summary>
    public enum SourceLogFieldValues
    {
        Dashboard,
        DetailsView,
        Editor,
        ShareViewLink
    }
}
