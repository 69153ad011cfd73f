/*
 * Copies a presentation into a new local one. It reads or takes the xml, creates a local
 * descriptor, copies the metadata, then saves the xml, copies the files and saves the descriptor,
 * and deletes the half-made copy if any of these steps fails. On success it adjusts the home
 * screen filter, puts the copy at the top of the list and starts a sync. Each attempt, whether it
 * succeeds or fails, logs one copy event carrying the original's ids. The public entry point hands
 * off to a protected overload, which subclasses can call with their own title or xml.
 */
using System.Globalization;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Makes a copy of a presentation as a new local presentation the next sync uploads.
    /// </summary>
    public abstract class LorvinoCopier : LoggingFunctionalityBase, ILorvinoCopier
    {
        /// <summary>
        /// Translation of the copy's title; {0} is the original title.
        /// </summary>
        public const string CopyTitleTranslationKey = "LorvinoCopyTitle";

        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly ISyncManager syncManager;
        private readonly ITranslationManager translationManager;

        protected LorvinoCopier(
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILorvinoStore lorvinoStore,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ILorvinoListViewModel lorvinoListViewModel,
            ISyncManager syncManager,
            ITranslationManager translationManager,
            IStructuredLogging structuredLogging)
            : base(structuredLogging)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.syncManager = syncManager;
            this.translationManager = translationManager;
        }

        public virtual Task<LorvinoDescriptor> MakeACopyAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            return MakeASyncedCopyAsync(lorvinoDescriptor);
        }

        /// <summary>
        /// Stores the copy (title, xml and media; the xml and title of the original unless given),
        /// puts it first in the list, switches to the synced list when the current filter would
        /// hide it, and starts a sync that uploads it. Null when the copy could not be stored.
        /// </summary>
        protected virtual async Task<LorvinoDescriptor> MakeASyncedCopyAsync(LorvinoDescriptor lorvinoDescriptor,
            string lorvinoTitle = null, string lorvinoXml = null)
        {
            // Xml that is passed in is used as it is; otherwise it is read from the store by the
            // original's local id.
            var xml = lorvinoXml ?? await lorvinoStore.GetLorvinoXmlContent(lorvinoDescriptor.Lid);
            // With no xml no descriptor is created, so there is nothing to clean up before logging
            // the failure.
            var copy = xml == null ? null : await lorvinoStore.CreateNewLocalLorvino();
            if (copy == null)
            {
                LogCopy(lorvinoDescriptor, false);
                return null;
            }

            // The description, schema version and hash come from the original, and CanEdit is
            // forced to true, so a copy of a read-only presentation is editable.
            copy.Title = lorvinoTitle ?? CreateCopyTitle(lorvinoDescriptor.Title);
            copy.Description = lorvinoDescriptor.Description;
            copy.SchemaVersion = lorvinoDescriptor.SchemaVersion;
            copy.Hash = lorvinoDescriptor.Hash;
            copy.CanEdit = true;

            // The && chain stops at the first failing step. For example, if the xml is saved but
            // the file copy fails, the descriptor is never saved, and the delete below removes the
            // xml already written.
            var stored = await lorvinoStore.SaveLorvinoXmlAsync(copy.Lid, xml)
                         && await lorvinoStore.CopyLorvinoFilesAsync(lorvinoDescriptor.Lid, copy.Lid)
                         && await lorvinoStore.SaveLorvinoDescriptorAsync(copy);
            if (!stored)
            {
                await lorvinoStore.DeleteLorvinoAsync(copy.Lid);
                LogCopy(lorvinoDescriptor, false);
                return null;
            }

            var filter = lorvinoFilterProvider.CurrentFilter;
            // Any search, folder or list view other than the synced list would hide the new copy,
            // so it switches to the synced list; a null filter is left alone.
            if (filter != null && (filter.IsSearching || filter.Fid != null || filter.LorvinoListView != LorvinoListView.SyncedLorvinoList))
            {
                lorvinoFilterProvider.ShowSyncedPrezis();
            }

            lorvinoListViewModel.InsertLorvinoDescriptorToBeginning(copy);
            // The sync started here is what uploads the new local presentation.
            syncManager.PerformSynchronization();
            LogCopy(lorvinoDescriptor, true);
            return copy;
        }

        protected virtual string CreateCopyTitle(string originalTitle)
        {
            var format = translationManager.GetTranslation(CopyTitleTranslationKey);
            // Example: the format "Copy of {0}" with the title "Plan" gives "Copy of Plan". A
            // missing format, or one without {0}, keeps the original title unchanged.
            return string.IsNullOrEmpty(format) || !format.Contains("{0}")
                ? originalTitle
                : string.Format(CultureInfo.CurrentCulture, format, originalTitle);
        }

        private void LogCopy(LorvinoDescriptor original, bool succeeded)
        {
            // Logs a copy action on a presentation, triggered by the user, with the status taken
            // from succeeded.
            StructuredLogging
                .CreateLogEntry(ActionLogFieldValues.Copy, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.UserAction)
                .WithLorvinoIds(original)
                .LogWithStatus(succeeded);
        }
    }
}
