/*
 * Builds one zip package for a single portable target from a presentation. A subclass first
 * converts the presentation into portable-compatible XML and an object model. The shared code then
 * writes the XML and a JSON manifest into a new temporary work folder and copies the
 * presentation's own media, PDF pages and fonts beside them, while a Stepper spreads the copy
 * progress between the two marks. Finally it zips the work folder into the target folder. A
 * missing file either aborts with a missing-content exception or is skipped, depending on the
 * caller's flag, and the work folder is removed whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Writes a presentation as a portable file: a zip holding one folder named after the
    /// presentation with portable.json (product, title, target), data/content.xml (the
    /// portable-compatible XML), data/repo (the media files), data/swf (the PDF pages, by the
    /// program) and data/fonts (the fonts it uses). Progress: up to 0.2 converting, to 0.9
    /// copying, 1 when the file is written.
    /// </summary>
    public abstract class PortableFileCreator : IPortableFileCreator
    {
        /// <summary>
        /// Names of the entries in the package folder: the manifest sits next to the data folder,
        /// and the content file and the media and fonts folders sit inside it.
        /// </summary>
        public const string ManifestFileName = "portable.json";
        public const string DataFolderName = "data";
        public const string ContentFileName = "content.xml";
        public const string MediaFolderName = "repo";
        public const string FontsFolderName = "fonts";

        /// <summary>
        /// Progress marks for the whole export: 0.2 is reported after conversion, the Stepper
        /// climbs from there to 0.9 across all copy steps, and 1 is reported only once the zip
        /// exists.
        /// </summary>
        private const double ConvertedProgress = 0.2;
        private const double CopiedProgress = 0.9;

        private readonly ILocalResourceManager localResourceManager;
        private readonly IFileManager fileManager;
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        protected PortableFileCreator(ILocalResourceManager localResourceManager, IFileManager fileManager,
            ISevenZipManager sevenZipManager, ILorvinoStore lorvinoStore, IMediaManager mediaManager, IMediaStore mediaStore,
            ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider,
            IThumbnailExtractor thumbnailExtractor, IConnectionHealthChecker connectionHealthChecker, IFontHelper fontHelper,
            IEnvironmentInfoProvider environmentInfoProvider, IPdomServiceProvider pdomServiceProvider)
        {
            this.localResourceManager = localResourceManager;
            this.fileManager = fileManager;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        /// <summary>
        /// The product that shows the portable file.
        /// </summary>
        public abstract string ProductName { get; }

        public abstract Task<ConvertToPortableCompatibleResult> ConvertToPortableCompatibleResult(
            LorvinoDescriptor lorvinoDescriptor, CancellationToken cancellationToken, IObserver<double> progressObserver);

        /// <summary>
        /// Copies the pages of a PDF asset into the data folder, one step per page.
        /// </summary>
        public abstract Task CopyPdfAsset(Lid lid, string onlineAssetUrl, List<int> pageNumbers, string lorvinoDataFolder, Stepper stepper);

        /// <summary>
        /// Returns the full path of the written zip. Conversion runs before any folder is made, so
        /// a failure there leaves nothing to remove. Cancellation is checked only between media
        /// assets; the token is not passed to the copy or zip steps.
        /// </summary>
        public virtual async Task<string> CreatePortableFileAsync(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetType,
            string targetFolder, bool ignoreMissingContents, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            var converted = await ConvertToPortableCompatibleResult(lorvinoDescriptor, cancellationToken, progressObserver);
            progressObserver?.OnNext(ConvertedProgress);

            var title = ToFileName(lorvinoDescriptor.Title);
            // The work folder is a new GUID-named folder in the directory of a fresh temporary
            // file from user storage, or in the system temp path when that file path has no
            // directory part, so two exports do not share a folder.
            var workFolder = Path.Combine(Path.GetDirectoryName(userStoragePathProvider.GetTemporaryFile().FilePath) ?? Path.GetTempPath(),
                Guid.NewGuid().ToString("N"));
            // The package folder carries the sanitized title and becomes the zip's single root
            // entry; for example, the title "Q3: Plan" becomes the folder "Q3_ Plan".
            var packageFolder = Path.Combine(workFolder, title);
            var dataFolder = Path.Combine(packageFolder, DataFolderName);
            try
            {
                Directory.CreateDirectory(dataFolder);
                File.WriteAllText(Path.Combine(dataFolder, ContentFileName), converted.Xml, Encoding.UTF8);
                // The manifest is serialized from an anonymous object with Product, Title and
                // Target; Title is the raw title rather than the sanitized one, and Target is the
                // enum member's name.
                File.WriteAllText(Path.Combine(packageFolder, ManifestFileName), serializationHelper.Serialize(
                    new { Product = ProductName, Title = lorvinoDescriptor.Title, Target = targetType.ToString() }), Encoding.UTF8);

                // External and unknown assets are not the presentation's own files, so they are
                // left out, as the sync leaves them out.
                var assets = converted.PdomObject.MediaAssets
                    .Where(asset => asset.Kind != MediaAssetKind.ExternalAsset && asset.Kind != MediaAssetKind.Unknown)
                    .ToList();
                var fonts = converted.PdomObject.FontFileNames;
                // One step per PDF page, one per other asset and one per font: two images, a
                // five-page PDF and three fonts give 2 + 5 + 3 = 10 steps, each worth (0.9 - 0.2)
                // / 10 = 0.07. A PDF with no page numbers adds no step.
                var stepCount = assets.Sum(asset => (asset as PdfMediaAsset)?.PageNumbers.Count ?? 1) + fonts.Length;
                var stepper = new Stepper(progressObserver, stepCount, ConvertedProgress, CopiedProgress);

                // Assets are handled one after another. PDF assets go through the subclass, which
                // has to step once per page so that the Stepper's count is met.
                foreach (var asset in assets)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (asset is PdfMediaAsset pdfAsset)
                    {
                        await CopyPdfAsset(lorvinoDescriptor.Lid, pdfAsset.OnlineAssetUrl, pdfAsset.PageNumbers, dataFolder, stepper);
                    }
                    else
                    {
                        await CopyMediaAsync(lorvinoDescriptor.Lid, asset, dataFolder, ignoreMissingContents, stepper);
                    }
                }

                foreach (var font in fonts)
                {
                    // Fonts are looked up by file name in the local fonts folder and keep that
                    // name under data/fonts.
                    var fontPath = Path.Combine(localResourceManager.GetFontsFolderPath(), font);
                    CopyIfExists(fontPath, Path.Combine(dataFolder, FontsFolderName, font), ignoreMissingContents, stepper);
                }

                Directory.CreateDirectory(targetFolder);
                // The zip name joins the sanitized title and the target's enum name; for example,
                // the title "Plan" and a target named T give "Plan (T).zip".
                var portableFilePath = Path.Combine(targetFolder, $"{title} ({targetType}).zip");
                // An existing zip of that name is deleted first, because
                // ZipFile.CreateFromDirectory throws when its destination file exists.
                fileManager.DeleteFile(portableFilePath);
                // Zipping the work folder rather than the package folder keeps the title folder as
                // the archive's top entry.
                ZipFile.CreateFromDirectory(workFolder, portableFilePath);
                progressObserver?.OnNext(1);
                return portableFilePath;
            }
            finally
            {
                TryDeleteFolder(workFolder);
            }
        }

        /// <summary>
        /// Copies a file into the portable data, creating its folder, and counts one step.
        /// </summary>
        protected void CopyFile(string sourcePath, string targetPath, Stepper stepper)
        {
            // Creates parent folders such as data/repo or data/fonts on demand; an existing target
            // file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            fileManager.CopyFile(sourcePath, targetPath, true);
            stepper.Step();
        }

        /// <summary>
        /// Resolves the asset's online address to a media entity; when none can be made, the asset
        /// is treated as missing and reported by its address. When online, the file is first
        /// downloaded into the presentation's media library if it is not there; offline, only what
        /// the library already holds can be copied.
        /// </summary>
        private async Task CopyMediaAsync(Lid lid, MediaAsset asset, string dataFolder, bool ignoreMissingContents, Stepper stepper)
        {
            var mediaEntity = mediaManager.CreateMediaEntity(asset.OnlineAssetUrl);
            if (mediaEntity == null)
            {
                CopyIfExists(null, null, ignoreMissingContents, stepper, asset.OnlineAssetUrl);
                return;
            }

            if (connectionHealthChecker.IsOnline)
            {
                await mediaManager.DownloadMediaIfNotExistingAsync(lid, mediaEntity);
            }

            var sourcePath = Path.Combine(mediaStore.GetMediaLibraryPath(lid), mediaEntity.FileName);
            CopyIfExists(sourcePath, Path.Combine(dataFolder, MediaFolderName, mediaEntity.FileName), ignoreMissingContents, stepper,
                asset.OnlineAssetUrl);
        }

        /// <summary>
        /// A missing file is skipped when missing contents are ignored, else the export fails.
        /// </summary>
        private void CopyIfExists(string sourcePath, string targetPath, bool ignoreMissingContents, Stepper stepper, string content = null)
        {
            // Unless it throws, each call advances the stepper exactly once, whether the file is
            // copied or skipped, so the total step count stays right. The exception names the
            // content label when one is given, else the source path.
            if (sourcePath != null && fileManager.FileExists(sourcePath))
            {
                CopyFile(sourcePath, targetPath, stepper);
                return;
            }

            if (!ignoreMissingContents)
            {
                throw new PortableFileCreationException(PortableCreationResultKind.MissingContent, content ?? sourcePath);
            }

            stepper.Step();
        }

        private static string ToFileName(string title)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var name = new string((title ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
            // Invalid file-name characters become underscores and the result is trimmed; a null,
            // empty or all-whitespace title falls back to a fixed name.
            return string.IsNullOrEmpty(name) ? "Presentation" : name;
        }

        /// <summary>
        /// Removal is best effort: I/O and access errors are swallowed so that cleanup in the
        /// finally block does not replace the export's own result or exception.
        /// </summary>
        private static void TryDeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Left in the temporary folder.
            }
        }
    }
}
