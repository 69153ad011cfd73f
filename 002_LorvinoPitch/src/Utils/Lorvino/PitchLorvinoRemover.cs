/*
 * Extends the shared remover so that deleting a card first hides the home view's details pane and
 * then runs the inherited delete. The other thirteen constructor dependencies pass straight to the
 * base class, and only the home view model is kept here. All behaviour apart from this one
 * override comes from the base remover.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoRemover : LorvinoRemover
    {
        private readonly IPitchHomeViewModel pitchHomeViewModel;

        public PitchLorvinoRemover(
            ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILorvinoStore lorvinoStore,
            IFolderStore folderStore,
            ILorvinoListViewModel lorvinoListViewModel,
            IPermissionHandler permissionHandler,
            IConnectionHealthChecker connectionHealthChecker,
            IDialogDisplayer dialogDisplayer,
            ISyncManager syncManager,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            IPreferencesDataStorage preferencesDataStorage,
            IPitchHomeViewModel pitchHomeViewModel,
            IStructuredLogging structuredLogging)
            : base(
                lorvinoDescriptorSyncManager,
                homeScreenLoggingHelper,
                lorvinoStore,
                folderStore,
                lorvinoListViewModel,
                permissionHandler,
                connectionHealthChecker,
                dialogDisplayer,
                syncManager,
                syncedLorvinoCountDisplayer,
                localLorvinoCountDisplayer,
                preferencesDataStorage,
                structuredLogging)
        {
            this.pitchHomeViewModel = pitchHomeViewModel;
        }

        public override async Task DeleteLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            // The details pane is hidden before the base delete is awaited, so it is already
            // closed when the card is removed, and it stays hidden even if the base delete then
            // fails.
            pitchHomeViewModel.HideDetails();
            // The awaited base call does the actual removal; any exception it throws reaches the
            // caller after the details have already been hidden.
            await base.DeleteLorvinoAsync(lorvinoCardViewModel);
        }
    }
}
