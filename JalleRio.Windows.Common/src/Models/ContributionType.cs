namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The role a collaborator has on a presentation.
    /// </summary>
    public enum ContributionType
    {
        Viewer,
        Commenter,
        Editor
    }
}
