namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The state of a long-running feature (e.g. an export) of one presentation.
    /// </summary>
    public enum FunctionalityProgressState
    {
        None,
        Failed
    }
}
