using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Pdom;

namespace Lorvino.Pitch.Utils.Sync
{
    /// <summary>
    /// The coedit path of the sync (step 4 and 5 of the class summary): the presentation already
    /// exists online, so the local xml is merged by the coedit server and the result is brought
    /// back with the fonts and media it needs.
    /// </summary>
    public partial class PitchSyncCommand
    {
        public virtual async Task SyncLorvinoWithCoeditServerAsync()
        {
            // The merge result is saved locally by this step; every later step works on it.
            await syncUtility.RunStepAsync(this, UploadXmlAndSyncInfoToCoeditServerAsync);
            NotifyProgressIfNotCancelledNorPaused(CoeditXmlUploadProgressPercentage);

            await syncUtility.RunStepAsync(this, DownloadMergedLorvinoFontsAsync, true);
            NotifyProgressIfNotCancelledNorPaused(CoeditFontDownloadProgressPercentage);

            await syncUtility.RunStepAsync(this, CheckMergedLorvinoMediaAvailabilityAsync);
            NotifyProgressIfNotCancelledNorPaused(CoeditMediaAvailabilityProgressPercentage);

            await syncUtility.RunStepAsync(this, DownloadAllLocallyMissingMediaAsync);
            NotifyProgressIfNotCancelledNorPaused(CoeditMediaDownloadProgressPercentage);

            // Only a merge of local changes makes the local preview newer than the online one.
            if (State.IsCoeditMergeSucceded)
            {
                await syncUtility.RunStepAsync(this, UploadThumbnailsAsync, true);
            }
            NotifyProgressIfNotCancelledNorPaused(CoeditThumbnailsUploadOrDownloadProgressPercentage);

            await UpdateLorvinoDescriptorAfterSyncWithCoeditServerAsync();
        }

        /// <summary>
        /// Downloads the fonts of the merged xml that are missing locally; its media are left to
        /// the media steps.
        /// </summary>
        public virtual Task DownloadMergedLorvinoFontsAsync()
        {
            var fontsOnly = new PdomObject { FontFileNames = State.PdomObject.FontFileNames };
            return syncUtility.DownloadLorvinoResourcesAsync(this, fontsOnly, progressRatio =>
                NotifyProgressIfNotCancelledNorPaused(CoeditXmlUploadProgressPercentage +
                    (CoeditFontDownloadProgressPercentage - CoeditXmlUploadProgressPercentage) * progressRatio));
        }

        /// <summary>
        /// Lists every online media the merged xml uses (once per url) as the media to download.
        /// </summary>
        public virtual Task CheckMergedLorvinoMediaAvailabilityAsync()
        {
            State.MediaEntitiesToDownload = State.PdomObject.MediaAssets
                .Where(IsNotNullAndLocallySupportedMediaType)
                .Select(mediaAsset => mediaAsset.OnlineAssetUrl)
                .Distinct()
                .Select(mediaManager.CreateMediaEntity)
                .ToList();
            return Task.CompletedTask;
        }
    }
}
