namespace JalleRio.Windows.Common.Logging.Models.Enums
{
    /// <summary>
    /// A presentation feature whose use is checked against the user's permissions.
    /// </summary>
    public enum LorvinoFeatureName
    {
        Copy,
        Move
    }
}
