/*
 * Finds which of the given font file names are absent from the local fonts folder and downloads
 * each one the catalogue maps to a URL. The catalogue is downloaded from FontInformationJsonUrl on
 * first need, parsed and cached in fontUrlsByFileName, all under a one-slot semaphore, and is
 * fetched again only through UpdateFontInformationAsync. DownloadMissingFontsAsync links the
 * caller's token with the application-closing coordinator's token, so either one stops the
 * remaining downloads. It reports success only when every missing name was downloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Font;

namespace JalleRio.Windows.Core.Utils.Font
{
    /// <summary>
    /// Downloads the presentation fonts missing from the fonts folder. Where each font can be
    /// fetched is listed by the product's font catalogue, a JSON object from font file name to
    /// download URL.
    /// </summary>
    public abstract class FontUpdater : IFontUpdater
    {
        private readonly ISerializationHelper serializationHelper;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory;
        private readonly ILocalResourceManager localResourceManager;
        /// <summary>
        /// Lets only one catalogue read or fetch run at a time, so a second caller waits and then
        /// finds the catalogue the first one cached instead of downloading it again.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cached catalogue with case-insensitive keys; it stays null until a download parses, and
        /// a later failed refresh leaves the last good copy in place.
        /// </summary>
        private IDictionary<string, string> fontUrlsByFileName;

        protected FontUpdater(
            ISerializationHelper serializationHelper,
            IBinaryDownloaderService binaryDownloaderService,
            IInitializationLoggingHelper initializationLoggingHelper,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            ILocalResourceManager localResourceManager)
        {
            this.serializationHelper = serializationHelper;
            this.binaryDownloaderService = binaryDownloaderService;
            this.localCancellationCoordinatorFactory = localCancellationCoordinatorFactory;
            this.localResourceManager = localResourceManager;
        }

        public abstract string FontInformationJsonUrl { get; }

        /// <summary>
        /// Downloads the font catalogue again; false when it could not be had.
        /// </summary>
        public async Task<bool> UpdateFontInformationAsync(CancellationToken cancellationToken)
        {
            return await GetFontUrlsAsync(true, cancellationToken) != null;
        }

        public async Task<FontUpdateResult> DownloadMissingFontsAsync(IEnumerable<string> fontFileNames, CancellationToken cancellationToken)
        {
            var fontsFolderPath = localResourceManager.GetFontsFolderPath();
            // The set drops duplicate names, null input counts as empty, and empty names or files
            // already on disk are left out; e.g. ["a.ttf", "a.ttf", "b.ttf"] with b.ttf present
            // gives {a.ttf}.
            var result = new FontUpdateResult
            {
                MissingFontNames = new HashSet<string>(
                    (fontFileNames ?? Enumerable.Empty<string>())
                    .Where(name => !string.IsNullOrEmpty(name) && !File.Exists(Path.Combine(fontsFolderPath, name))))
            };

            // With nothing missing the catalogue is never fetched, and the result is a success
            // because an empty set is a subset of any set.
            if (result.MissingFontNames.Count > 0)
            {
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationClosingToken()))
                {
                    // A catalogue that can't be had becomes an empty map, so every missing font
                    // stays undownloaded and the result reports failure instead of throwing.
                    var fontUrls = await GetFontUrlsAsync(false, linked.Token) ?? new Dictionary<string, string>();
                    foreach (var fontName in result.MissingFontNames)
                    {
                        // Cancellation, from the caller or from the application closing, throws
                        // OperationCanceledException out of the method instead of returning a
                        // partial result.
                        linked.Token.ThrowIfCancellationRequested();
                        // A name absent from the catalogue, or a download that fails, is skipped
                        // and the loop goes on with the next font.
                        if (fontUrls.TryGetValue(fontName, out var url) &&
                            await DownloadFontAsync(url, Path.Combine(fontsFolderPath, fontName), linked.Token))
                        {
                            result.DownloadedFontNames.Add(fontName);
                        }
                    }
                }
            }

            // E.g. missing {a.ttf, b.ttf} with only a.ttf downloaded gives false.
            result.IsSucceeded = result.MissingFontNames.IsSubsetOf(result.DownloadedFontNames);
            return result;
        }

        private async Task<bool> DownloadFontAsync(string url, string path, CancellationToken cancellationToken)
        {
            var downloadResult = await binaryDownloaderService.DownloadMediaAsync(new DownloadArgs(url, path)
            {
                CancellationToken = cancellationToken,
                UseTemporaryFile = true
            });
            // A null result from the downloader counts as a failed download.
            return downloadResult != null && downloadResult.Succeeded();
        }

        /// <summary>
        /// The catalogue, downloaded once (or again when asked); null when it cannot be had.
        /// </summary>
        private async Task<IDictionary<string, string>> GetFontUrlsAsync(bool forceDownload, CancellationToken cancellationToken)
        {
            // The wait honours the token, so a cancelled caller throws here, before the try, and
            // the finally never releases a slot it did not take.
            await gate.WaitAsync(cancellationToken);
            try
            {
                // forceDownload fetches again even when a catalogue is already cached.
                if (fontUrlsByFileName == null || forceDownload)
                {
                    var bytes = await binaryDownloaderService.DownloadBytesAsync(FontInformationJsonUrl, cancellationToken);
                    // The bytes are read as UTF-8; a null download or text that doesn't
                    // deserialise leaves urls null.
                    var urls = bytes == null ? null : TryReadCatalogue(Encoding.UTF8.GetString(bytes));
                    if (urls != null)
                    {
                        // Copying into an OrdinalIgnoreCase dictionary lets a requested name match
                        // a catalogue key whatever the case of its letters.
                        fontUrlsByFileName = new Dictionary<string, string>(urls, StringComparer.OrdinalIgnoreCase);
                    }
                }

                // After a failed forced refresh this is still the older cached catalogue, so
                // UpdateFontInformationAsync returns true whenever any catalogue was cached
                // before.
                return fontUrlsByFileName;
            }
            finally
            {
                gate.Release();
            }
        }

        /// <summary>
        /// Null when the text is not a catalogue.
        /// </summary>
        private Dictionary<string, string> TryReadCatalogue(string json)
        {
            try
            {
                return serializationHelper.Deserialize<Dictionary<string, string>>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private CancellationToken ApplicationClosingToken()
        {
            // Cancelled when the ApplicationClosing coordinator cancels its work, which stops the
            // font downloads started through the linked source.
            return localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.ApplicationClosing).Token;
        }
    }
}
