/*
 * Adds PDF-derived SWF page URLs to the optional media URLs that the base sync utility already
 * collects. The constructor passes every shared dependency through to the base class and keeps
 * only the PDF-to-SWF helper for itself. GetOptionalMediaUrls gives the same asset sequence to the
 * base logic and to that helper, then merges the two URL sets.
 */
using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using Lorvino.Pitch.Utils.IO;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Pitch.Utils.Sync
{
    public class PitchLorvinoSyncUtility : LorvinoSyncUtility
    {
        /// <summary>
        /// Used only by GetOptionalMediaUrls to turn the pages of PDF media assets into SWF URLs.
        /// </summary>
        private readonly IPdfToSwfMediaHelper pdfToSwfMediaHelper;

        public PitchLorvinoSyncUtility(IMediaManager mediaManager,
            IFontUpdater fontUpdater,
            IMediaStore mediaStore,
            IFileManager fileManager,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IThumbnailImageCache thumbnailImageCache,
            IPdfToSwfMediaHelper pdfToSwfMediaHelper,
            ICompressionLibrary compressionLibrary, ILorvinoXmlService lorvinoXmlService)
            : base(
                mediaManager,
                fontUpdater,
                mediaStore,
                fileManager,
                diagnosticsLoggingHelper,
                thumbnailImageCache,
                compressionLibrary,
                lorvinoXmlService)
        {
            this.pdfToSwfMediaHelper = pdfToSwfMediaHelper;
        }

        /// <summary>
        /// Takes the base URL list as its starting set, so any URLs the base logic yields are kept,
        /// and adds the PDF page URLs.
        /// </summary>
        public override IEnumerable<string> GetOptionalMediaUrls(IEnumerable<MediaAsset> mediaAssetsWithOnlineUrl)
        {
            IEnumerable<string> baseMediaUrls = base.GetOptionalMediaUrls(mediaAssetsWithOnlineUrl);
            IEnumerable<string> pdfOnlineUrls =
                pdfToSwfMediaHelper.GetSwfUrlsForPdfMediaAssetsPages(mediaAssetsWithOnlineUrl);

            // Union yields distinct strings, base URLs first: base {a, b} and PDF {b, c} give a,
            // b, c. It is deferred, so neither sequence is read until the caller enumerates the
            // result.
            return baseMediaUrls.Union(pdfOnlineUrls);
        }
    }
}
