using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The collaborators of a presentation.
    /// </summary>
    public interface IPitchShareService
    {
        /// <summary>
        /// Null when the list could not be loaded.
        /// </summary>
        Task<PitchLorvinoCollaborator[]> GetCollaboratorsAsync(Oid oid);

        /// <summary>
        /// Adds the user as an editor, or makes an existing collaborator one.
        /// </summary>
        Task<AddPitchLorvinoCollaboratorResult> AddCollaboratorAsync(Oid oid, string email);

        Task<AddPitchLorvinoCollaboratorResult> AddCommenterAsync(Oid oid, string email);

        Task<AddPitchLorvinoCollaboratorResult> AddViewerAsync(Oid oid, string email);

        Task<bool> RemoveCollaboratorAsync(Oid oid, string email);
    }
}
