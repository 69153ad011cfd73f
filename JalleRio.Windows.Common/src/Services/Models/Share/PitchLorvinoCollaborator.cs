namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// A collaborator of a presentation with their rights, as the share service lists them.
    /// </summary>
    public class PitchLorvinoCollaborator : SimplePitchLorvinoCollaborator
    {
        /// <summary>
        /// The address the person was invited with; it identifies them on the list.
        /// </summary>
        public string Email { get; set; }

        public bool IsCurrentUser { get; set; }

        public bool IsOwner { get; set; }

        /// <summary>
        /// May invite viewers.
        /// </summary>
        public bool CanView { get; set; }

        /// <summary>
        /// May invite editors.
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// May invite commenters.
        /// </summary>
        public bool CanComment { get; set; }
    }
}
