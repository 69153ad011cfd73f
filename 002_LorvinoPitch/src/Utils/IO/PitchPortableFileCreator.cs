/*
 * Builds portable exports of a lorvino. It first converts the stored lorvino XML into the
 * portable-compatible form and parses it into a PdomObject, throwing PortableFileCreationException
 * if either step fails. For PDF assets it copies one SWF per page instead of the PDF. Each page's
 * SWF URL comes from the PDF-to-SWF helper, the file is downloaded into the media library if
 * absent, and then it is copied into the export's "swf" folder. Packaging, file copying and
 * progress stepping come from the PortableFileCreator base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Pdom;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.IO;

namespace Lorvino.Pitch.Utils.IO
{
    public class PitchPortableFileCreator : PortableFileCreator
    {
        private const string PitchPortableProductName = "Lorvino Business Windows";
        
        private readonly IFileManager fileManager;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IPdfToSwfMediaHelper pdfToSwfMediaHelper;
        private readonly IMediaStore mediaStore;
        private readonly IMediaManager mediaManager;
        private readonly IPdomServiceProvider pdomServiceProvider;

        public PitchPortableFileCreator(
            ILocalResourceManager localResourceManager,
            IFileManager fileManager,
            ISevenZipManager sevenZipManager,
            ILorvinoStore lorvinoStore,
            IMediaManager mediaManager,
            IMediaStore mediaStore,
            ISerializationHelper serializationHelper,
            IUserStoragePathProvider userStoragePathProvider,
            IThumbnailExtractor thumbnailExtractor,
            IConnectionHealthChecker connectionHealthChecker,
            IFontHelper fontHelper,
            IPdfToSwfMediaHelper pdfToSwfMediaHelper,
            IEnvironmentInfoProvider environmentInfoProvider,
            IPdomServiceProvider pdomServiceProvider) : base(localResourceManager, fileManager, sevenZipManager, lorvinoStore, mediaManager, mediaStore, serializationHelper, userStoragePathProvider, thumbnailExtractor, connectionHealthChecker, fontHelper, environmentInfoProvider, pdomServiceProvider)
        {
            this.fileManager = fileManager;
            this.lorvinoStore = lorvinoStore;
            this.pdfToSwfMediaHelper = pdfToSwfMediaHelper;
            this.mediaStore = mediaStore;
            this.mediaManager = mediaManager;
            this.pdomServiceProvider = pdomServiceProvider;
        }

        public override string ProductName => PitchPortableProductName;

        public override async Task<ConvertToPortableCompatibleResult> ConvertToPortableCompatibleResult(
            LorvinoDescriptor lorvinoDescriptor,
            CancellationToken cancellationToken,
            IObserver<double> progressObserver)
        {
            // Conversion works on the raw stored XML, and the PdomObject is parsed from the
            // converted XML, not the original.
            string pitchXml = await this.lorvinoStore.GetLorvinoXmlContent(lorvinoDescriptor.Lid);

            ConvertedXmlResult convertedXmlResult = this.pdomServiceProvider.ConvertPitchXmlToPortableCompatibleVersion(pitchXml);
            // A conversion error stops the export with CannotConvertLorvino before any parsing.
            if(convertedXmlResult.IsPdomConversionError)
            {
                throw new PortableFileCreationException(PortableCreationResultKind.CannotConvertLorvino, "cannot convert lorvino xml");
            }

            PdomObject pdomObject = this.pdomServiceProvider.ParseXml(convertedXmlResult.Xml);
            if (pdomObject == null)
            {
                throw new PortableFileCreationException(PortableCreationResultKind.CannotProcessPdomObjects, "cannot process pdomObject");
            }

            // Reports 20% progress. The observer is called without a null check, so it must be
            // supplied.
            progressObserver.OnNext(0.2);

            return new ConvertToPortableCompatibleResult(convertedXmlResult.Xml, pdomObject);
        }

        public override async Task CopyPdfAsset(Lid lid, string onlineAssetUrl, List<int> pageNumbers, string lorvinoDataFolder,
            Stepper stepper)
        {
            // An empty page list copies nothing. A page throws UnableToCopyPdfAssetFile with the
            // online URL when no SWF URL can be derived, which happens for a URL not ending in
            // .pdf, a page below 1, or a null entity from CreateMediaEntity. It also throws when
            // no SWF entity is created. One bad page stops the loop, and earlier pages stay
            // copied.
            foreach(int pageNumber in pageNumbers)
            {
                MediaEntity mediaAsset = this.mediaManager.CreateMediaEntity(onlineAssetUrl);
                string swfOnlinePath = this.pdfToSwfMediaHelper.GetSwfUrlFromPdfMediaAssetOnlineUrl(mediaAsset, pageNumber);
                if (string.IsNullOrEmpty(swfOnlinePath))
                {
                    throw new PortableFileCreationException(PortableCreationResultKind.UnableToCopyPdfAssetFile, onlineAssetUrl);
                }

                MediaEntity swfMediaEntity = this.mediaManager.CreateMediaEntity(swfOnlinePath);
                if (swfMediaEntity == null)
                {
                    throw new PortableFileCreationException(PortableCreationResultKind.UnableToCopyPdfAssetFile, onlineAssetUrl);
                }

                // Downloads into the lorvino's media library only when the file is missing, so the
                // sync overload below can read it locally.
                await this.mediaManager.DownloadMediaIfNotExistingAsync(lid, swfMediaEntity);

                this.CopyPdfAsset(lid, swfMediaEntity, lorvinoDataFolder, stepper);
            }
        }

        public virtual void CopyPdfAsset(Lid lid,
            MediaEntity mediaEntity, string lorvinoDataFolder, Stepper stepper)
        {
            // The source is the downloaded file in the media library. The destination is the swf
            // subfolder of lorvinoDataFolder, named after the URL's last segment, so
            // ".../deck_pdf_page_2.swf" becomes "swf/deck_pdf_page_2.swf".
            string localSwfMediaFilePath = Path.Combine(this.mediaStore.GetMediaLibraryPath(lid), mediaEntity.FileName);
            string swfFileName =
                mediaEntity.UnifiedUrl.GetLastUrlSegment();
            this.CopyFile(localSwfMediaFilePath, Path.Combine(lorvinoDataFolder, "swf", swfFileName), stepper);
        }
    }
}
