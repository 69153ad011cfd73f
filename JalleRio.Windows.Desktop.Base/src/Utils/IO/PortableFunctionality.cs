/*
 * Runs a portable export on behalf of the user interface. It resets the presentation's export
 * status, asks the file manager for one file per chosen target with no cancellation or progress
 * reporting, and selects the first produced file in the file explorer. A failure other than
 * cancellation marks the status as failed and shows a translated message stripe; a cancellation
 * reaches the caller unchanged. Subclasses can override both availability and the export itself.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Exports a presentation as portable files into a folder the user chose. The presentation's
    /// export status shows a failure; on success the first file is selected in the file explorer,
    /// on failure a message tells so.
    /// </summary>
    public abstract class PortableFunctionality : IPortableFunctionality
    {
        /// <summary>
        /// Translation keys for the title and message of the failure stripe.
        /// </summary>
        public const string ExportFailedTitleKey = "PortableExportFailedTitle";
        public const string ExportFailedMessageKey = "PortableExportFailedMessage";

        private readonly IPortableFileManager portableFileManager;
        private readonly ITranslationManager translationManager;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly IUriNavigator uriNavigator;
        private readonly ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter;

        protected PortableFunctionality(IPortableFileManager portableFileManager, IExportLoggingHelper exportLoggingHelper,
            ITranslationManager translationManager, IViewManager viewManager, IDialogDisplayer dialogDisplayer,
            IUriNavigator uriNavigator, ILorvinoOpener lorvinoOpener, IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter,
            IStructuredLogging structuredLogging, ISchedulerHelper schedulerHelper)
        {
            this.portableFileManager = portableFileManager;
            this.translationManager = translationManager;
            this.dialogDisplayer = dialogDisplayer;
            this.uriNavigator = uriNavigator;
            this.exportStatusViewModelGetter = exportStatusViewModelGetter;
        }

        /// <summary>
        /// Available by default; a subclass can narrow this.
        /// </summary>
        public virtual bool IsAvailable => true;

        public virtual async Task ExportToPortable(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetTypes,
            string selectedFolder, bool ignoreMissingContents)
        {
            // There may be no status view model for this presentation, so each use is
            // null-checked. Setting None clears a failure state left by an earlier export.
            var exportStatus = exportStatusViewModelGetter.GetViewModel(lorvinoDescriptor.Lid);
            if (exportStatus != null)
            {
                exportStatus.ExportState = FunctionalityProgressState.None;
            }

            try
            {
                var files = await portableFileManager.CreatePortableFilesAsync(lorvinoDescriptor, targetTypes, selectedFolder,
                    ignoreMissingContents, CancellationToken.None, null);
                if (files.Count > 0)
                {
                    // Only the first path is selected, and a false result from the navigator is
                    // ignored.
                    uriNavigator.TrySelectInExplorer(files.First());
                }
            }
            catch (Exception e) when (!e.IsCanceledException())
            {
                if (exportStatus != null)
                {
                    // Set before the stripe is awaited, so the status shows the failure while the
                    // message is still on screen.
                    exportStatus.ExportState = FunctionalityProgressState.Failed;
                }

                await dialogDisplayer.ShowMessageStripeAsync(Translate(ExportFailedMessageKey), Translate(ExportFailedTitleKey));
            }
        }

        private I18nString Translate(string key)
        {
            // The key is captured in a lambda, so the translation is looked up when the I18nString
            // asks for it rather than at this point.
            return new I18nString(() => translationManager.GetTranslation(key));
        }
    }
}
