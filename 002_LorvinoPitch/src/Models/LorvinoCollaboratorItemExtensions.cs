/*
 * Extension helpers that build a collaborator item from a share collaborator and refresh an
 * existing item from a simpler collaborator record.
 */
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Models
{
    public static class LorvinoCollaboratorItemExtensions
    {
        public static LorvinoCollaboratorItem ToLorvinoCollaboratorItem(this PitchLorvinoCollaborator collaborator, ICollaboratorListViewModel collaboratorListViewModel)
        {
            return new LorvinoCollaboratorItem(collaboratorListViewModel, collaborator);
        }

        public static void UpdateBy(this LorvinoCollaboratorItem item, SimplePitchLorvinoCollaborator collaborator)
        {
            item.FirstName = collaborator.FirstName;
            item.LastName = collaborator.LastName;
            item.Name = collaborator.Name;

            // After an update, the item always counts as a Lorvino user and is no longer marked as
            // in progress.
            item.IsLorvinoUser = true;
            item.IsInProgress = false;
        }
    }
}
