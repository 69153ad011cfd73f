namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// A user on a presentation's collaborator list, as the share service returns a newly added
    /// one.
    /// </summary>
    public class SimplePitchLorvinoCollaborator
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The name to show.
        /// </summary>
        public string Name { get; set; }
    }
}
