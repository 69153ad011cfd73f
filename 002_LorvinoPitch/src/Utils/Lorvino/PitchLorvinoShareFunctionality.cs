/*
 * Shows share dialogs for a card and reacts to what the user did in them. A main-window share goes
 * through the base class with the Pitch section preselected. An editor share shows the dialog
 * synchronously and then evaluates its result with the editor flag set. When permissions changed,
 * the card is removed from the dashboard list, both synced counters drop by one, the editor window
 * is force-closed if the dialog came from the editor, and the details pane is hidden. Any other
 * action refreshes the collaborator list, but only while the details view is active.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Base.Utils.Lorvino;
using JalleRio.Windows.Desktop.Extensions;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoShareFunctionality : LorvinoShareFunctionalityBase
    {
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly IPitchLorvinoWindowManager pitchLorvinoWindowManager;
        private readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        private readonly ILorvinoDetailsViewModel lorvinoDetailsViewModel;
        private readonly IPitchHomeViewModel pitchHomeViewModel;

        public PitchLorvinoShareFunctionality(
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IDialogDisplayer dialogDisplayer,
            ILorvinoListViewModel lorvinoListViewModel,
            IPitchLorvinoWindowManager pitchLorvinoWindowManager,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILorvinoDetailsViewModel lorvinoDetailsViewModel,
            IPitchHomeViewModel pitchHomeViewModel)
            : base(homeScreenLoggingHelper, dialogDisplayer, pitchLorvinoWindowManager)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.pitchLorvinoWindowManager = pitchLorvinoWindowManager;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.lorvinoDetailsViewModel = lorvinoDetailsViewModel;
            this.pitchHomeViewModel = pitchHomeViewModel;
        }

        /// <summary>
        /// Always true, so the share action is offered for every card.
        /// </summary>
        public override bool IsAvailable => true;

        public override async Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // Delegates to the base overload, fixing ShareSection.Pitch as the section the dialog
            // opens on.
            await ShareLorvinoAsync(lorvinoDescriptor, ShareSection.Pitch);
        }

        public override void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection)
        {
            var result = dialogDisplayer.ShowShareDialogInEditor(lorvinoDescriptor, initialShareSection);
            // Passing true records that the dialog came from the editor, which lets a permissions
            // change force-close that editor window.
            EvaluateShareResult(lorvinoDescriptor, result.Action, true);
        }

        public void EvaluateShareResult(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action,
            bool showedInEditor)
        {
            // A permissions change removes the card from the list and the counts and, when shown
            // from the editor, closes its window; the details pane is hidden last.
            if (action == ShareDialogUserAction.PermissionsChanged)
            {
                RemoveLorvinoFromDashBoard(lorvinoDescriptor);

                if (showedInEditor)
                {
                    ForceCloseEditorWindow(lorvinoDescriptor.Lid);
                }

                pitchHomeViewModel.HideDetails();
            }
            else if (lorvinoDetailsViewModel.IsActive)
            {
                // The refresh is started and Forget is called on its task instead of awaiting it,
                // so this method returns before the collaborator list reloads.
                lorvinoDetailsViewModel.RefreshCollaboratorListAsync().Forget();
            }
        }

        public override Task EvaluateShareResultAsync(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action, bool showedInEditor)
        {
            EvaluateShareResult(lorvinoDescriptor, action, showedInEditor);
            // The evaluation itself runs synchronously; Task.Delay(0) returns an already completed
            // task so the override has a Task to return.
            return Task.Delay(0);
        }

        private void RemoveLorvinoFromDashBoard(LorvinoDescriptor lorvinoDescriptor)
        {
            lorvinoListViewModel.RemoveLorvinoDescriptor(lorvinoDescriptor);
            // Both counters drop by exactly one per removed card, for example 5 shared and 12
            // synced become 4 and 11.
            syncedLorvinoCountDisplayer.SharedSyncedLorvinoCount--;
            syncedLorvinoCountDisplayer.SyncedLorvinoCount--;
        }

        private void ForceCloseEditorWindow(Lid lid)
        {
            // The null-conditional makes this a no-op when no editor window is open for the lid;
            // otherwise CloseAnyway is called on that window's editor view model.
            pitchLorvinoWindowManager.GetLorvinoWindow(lid)?.EditorViewModel.CloseAnyway();
        }
    }
}
