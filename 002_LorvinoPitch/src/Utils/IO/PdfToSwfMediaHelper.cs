/*
 * Maps PDF media to the SWF files generated for each page. A URL qualifies only if it ends in
 * ".pdf" in any letter case, and its SWF URL is that URL with the suffix swapped for
 * "_pdf_page_{n}.swf", for pages from 1 up. The single-entity lookup uses page 1 and a local path
 * under the symbols folder. The bulk methods expand every page of each PdfMediaAsset and drop
 * pages that yield no URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;

namespace Lorvino.Pitch.Utils.IO
{
    using JalleRio.Windows.Common.Utils;
    using JalleRio.Windows.Core.Interfaces.Lorvino;
    using JalleRio.Windows.Common.Models;

    public class PdfToSwfMediaHelper : IPdfToSwfMediaHelper
    {   
        private static readonly string PitchSymbolsSwfPath = Path.Combine(SymbolProvider.PitchSymbolsPath, "graphics-swf");
        private const string SwfUrlEndingForPdfAssetUrlFormat = "_pdf_page_{0}.swf";

        private readonly IMediaManager mediaManager;

        public PdfToSwfMediaHelper(IMediaManager mediaManager)
        {
            this.mediaManager = mediaManager;
        }

        public virtual bool IsConvertedSwfNeeded(MediaEntity mediaEntity)
        {
            string assetUrl = mediaEntity?.UnifiedUrl;
            return IsConvertedSwfNeeded(assetUrl);
        }

        [CanBeNull]
        public GeneratedResourceSwfMediaEntity GetGeneratedResourceSwfMediaEntity(MediaEntity mediaEntity)
        {
            // Returns null at each failed step: a missing or non-PDF URL, no SWF URL, or the media
            // manager creating no entity.
            if (!IsConvertedSwfNeeded(mediaEntity))
            {
                return null;
            }

            string swfUrl = GetSwfUrlFromPdfMediaAssetOnlineUrl(mediaEntity, pageNumber: 1);
            if (string.IsNullOrWhiteSpace(swfUrl))
            {
                return null;
            }

            MediaEntity swfMediaEntity = mediaManager.CreateMediaEntity(swfUrl);
            if (swfMediaEntity == null)
            {
                return null;
            }

            // Only page 1 is resolved. The file on disk takes the last URL segment of that page's
            // SWF URL, for example deck_pdf_page_1.swf.
            string swfMediaFileName = this.GetSwfMediaFileName(mediaEntity);
            string absolutePathOnDisk = Path.Combine(PitchSymbolsSwfPath, swfMediaFileName);

            return new GeneratedResourceSwfMediaEntity(swfMediaEntity, absolutePathOnDisk);
        }

        [CanBeNull]
        public virtual string GetSwfMediaFileName(MediaEntity mediaEntity, int pageNumber = 1)
        {
            string unifiedUrl = mediaEntity.UnifiedUrl;
            string swfUrl = GetSwfUrlFromPdfMediaAssetOnlineUrl(unifiedUrl, pageNumber);
            if (string.IsNullOrEmpty(swfUrl))
            {
                return null;
            }

            return swfUrl.GetLastUrlSegment();
        }

        [CanBeNull]
        public virtual string GetSwfUrlFromPdfMediaAssetOnlineUrl(MediaEntity mediaEntity, int pageNumber)
        {
            return this.GetSwfUrlFromPdfMediaAssetOnlineUrl(mediaEntity?.UnifiedUrl, pageNumber);
        }
        
        public IEnumerable<string> GetSwfUrlsForPdfMediaAssetsPages(IEnumerable<MediaAsset> mediaAssets)
        {
            // Null input gives an empty sequence. Non-PDF assets are skipped by OfType, and the
            // result is lazy, so it is only computed when enumerated.
            if (mediaAssets == null)
            {
                return Enumerable.Empty<string>();
            }

            return mediaAssets.OfType<PdfMediaAsset>().SelectMany(pdfMediaAsset => this.GetSwfUrlsForPdfMediaAssetsPerPage(pdfMediaAsset));
        }

        public virtual IEnumerable<string> GetSwfUrlsForPdfMediaAssetsPerPage(PdfMediaAsset pdfMediaAsset)
        {
            // Page numbers below 1 produce null and are filtered out, so pages {0, 2} on
            // "a/deck.pdf" yield only "a/deck_pdf_page_2.swf".
            return pdfMediaAsset.PageNumbers.Select(pageNumber => this.GetSwfUrlFromPdfMediaAssetOnlineUrl(pdfMediaAsset.OnlineAssetUrl, pageNumber)).Where(swfUrlForPdfMediaAssetPerPage => !string.IsNullOrEmpty(swfUrlForPdfMediaAssetPerPage));
        }

        private bool IsConvertedSwfNeeded(string assetUrl)
        {
            if (string.IsNullOrWhiteSpace(assetUrl))
            {
                return false;
            }

            return assetUrl.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        [CanBeNull]
        public virtual string GetSwfUrlFromPdfMediaAssetOnlineUrl(
            string unifiedUrl,
            int pageNumber)
        {
            if (!this.IsConvertedSwfNeeded(unifiedUrl) || pageNumber < 1)
            {
                return null;
            }

            // Cuts the last four characters whatever their case, so "a/Deck.PDF" with page 3
            // becomes "a/Deck_pdf_page_3.swf".
            return unifiedUrl.Substring(0, unifiedUrl.Length - ".pdf".Length) + string.Format(SwfUrlEndingForPdfAssetUrlFormat, pageNumber);
        }
    }
}
