/*
 * Adds one step to the shared portable export: the home view model's details are hidden before the
 * base export starts. All other work is done by the PortableFunctionality base, which gets every
 * other injected service.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Desktop.Utils.IO;

namespace Lorvino.Pitch.Utils.IO
{
    public class PitchPortableFunctionality : PortableFunctionality, IPortableFunctionality
    {
        /// <summary>
        /// Used only to call HideDetails before an export.
        /// </summary>
        private readonly IPitchHomeViewModel pitchHomeViewModel;

        public PitchPortableFunctionality(
            IPortableFileManager portableFileManager,
            IExportLoggingHelper exportLoggingHelper,
            ITranslationManager translationManager,
            IViewManager viewManager,
            IDialogDisplayer dialogDisplayer,
            IUriNavigator uriNavigator,
            ILorvinoOpener lorvinoOpener,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter,
            IPitchHomeViewModel pitchHomeViewModel,
            IStructuredLogging structuredLogging,
            ISchedulerHelper schedulerHelper) 
            : base(portableFileManager, exportLoggingHelper, translationManager, viewManager, dialogDisplayer, uriNavigator, lorvinoOpener, homeScreenLoggingHelper, exportStatusViewModelGetter, structuredLogging, schedulerHelper)
        {
            this.pitchHomeViewModel = pitchHomeViewModel;
        }

        /// <summary>
        /// Parameters pass through unchanged, and any exception from the base export reaches the
        /// caller.
        /// </summary>
        public override async Task ExportToPortable(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetTypes,
            string selectedFolder, bool ignoreMissingContents)
        {
            // Runs before the await, so the details are hidden before any base export work begins.
            // Nothing here shows them again afterwards.
            this.pitchHomeViewModel.HideDetails();

            await base.ExportToPortable(lorvinoDescriptor, targetTypes, selectedFolder, ignoreMissingContents);
        }
    }
}
