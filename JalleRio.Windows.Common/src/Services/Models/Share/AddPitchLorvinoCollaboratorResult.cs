namespace JalleRio.Windows.Common.Services.Models.Share
{
    public class AddPitchLorvinoCollaboratorResult
    {
        public AddPitchLorvinoCollaboratorResultType Result { get; set; }

        /// <summary>
        /// The added user; set on Success.
        /// </summary>
        public SimplePitchLorvinoCollaborator AddedCollaborator { get; set; }
    }
}
