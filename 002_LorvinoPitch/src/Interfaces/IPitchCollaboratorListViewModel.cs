using System.Collections.Generic;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Collaborator list for Pitch; there is no role change, only add and remove.
    /// </summary>
    public interface IPitchCollaboratorListViewModel : ICollaboratorListViewModel
    {
        /// <summary>
        /// Pitch has a little bit different collaborator management, for example
        /// there is no more possibility to change collaborator role.
        /// </summary>
        bool AddCurrentUserAsCollaborator(IEnumerable<PitchLorvinoCollaborator> collaborators);

        /// <summary>
        /// Adds the owner only when the owner is not the current user, so no entry is added twice.
        /// </summary>
        void AddOwnerAsCollaboratorIfNotCurrentUser(IEnumerable<PitchLorvinoCollaborator> collaborators);

        void AddOtherUsersAsCollaborator(IEnumerable<PitchLorvinoCollaborator> collaborators);

        /// <summary>
        /// Removal happens after a delay rather than immediately.
        /// </summary>
        void RemoveCollaboratorWithDelay(LorvinoCollaboratorItem collaboratorItem);

        I18nString EditorRoleText { get; }

        I18nString CommenterRoleText { get; }

        I18nString ViewerRoleText { get; }

        I18nString RemoveUserText { get; }
    }
}
