/*
 * Turns a media URL into bytes for the presentation set through SetLorvinoDescriptor, whose Lid
 * selects the media library folder. By default the media library is tried first, then a generated
 * resource, which is also stored, and then a download when online, read back from the library.
 * Subclasses can change or reorder this chain by overriding InitializeMediaLoadFunctionalities.
 * The descriptor must be set before loading, or every load returns null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Loads a presentation's media: the load functions are tried in order and the first content found wins.
    /// </summary>
    public abstract class MediaResourceLoader : ILorvinoMediaLoader
    {
        private readonly IMediaManager mediaManager;
        private readonly IFileManager fileManager;
        private readonly IMediaStore mediaStore;
        private readonly IGeneratedResourceLoader generatedResourceLoader;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly Lazy<Func<MediaEntity, Task<byte[]>>[]> mediaLoadFunctionalities;

        protected MediaResourceLoader(IMediaManager mediaManager, IFileManager fileManager, IMediaStore mediaStore,
            IGeneratedResourceLoader generatedResourceLoader, IConnectionHealthChecker connectionHealthChecker)
        {
            this.mediaManager = mediaManager;
            this.fileManager = fileManager;
            this.mediaStore = mediaStore;
            this.generatedResourceLoader = generatedResourceLoader;
            this.connectionHealthChecker = connectionHealthChecker;
            // Lazy defers the virtual InitializeMediaLoadFunctionalities to the first load instead
            // of running it inside this constructor, and builds the array once.
            mediaLoadFunctionalities = new Lazy<Func<MediaEntity, Task<byte[]>>[]>(InitializeMediaLoadFunctionalities);
        }

        protected LorvinoDescriptor LorvinoDescriptor { get; private set; }

        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            LorvinoDescriptor = lorvinoDescriptor;
        }

        public async Task<byte[]> LoadMediaAsset(string url)
        {
            var mediaEntity = mediaManager.CreateMediaEntity(url);
            // Every load function reads LorvinoDescriptor.Lid, so without a descriptor nothing is
            // tried.
            if (mediaEntity == null || LorvinoDescriptor == null)
            {
                return null;
            }

            // The functions are awaited one at a time. Once one returns content, the later ones
            // (for example Download) do not run.
            foreach (var load in mediaLoadFunctionalities.Value)
            {
                var content = await load(mediaEntity);
                if (content != null)
                {
                    return content;
                }
            }

            return null;
        }

        /// <summary>
        /// The load functions in the order they are tried.
        /// </summary>
        protected virtual Func<MediaEntity, Task<byte[]>>[] InitializeMediaLoadFunctionalities()
        {
            // This order uses the cheapest source first and touches the network only when nothing
            // local is found.
            return new Func<MediaEntity, Task<byte[]>>[] { LoadIfDownloadedMedia, LoadAndCopyIfGeneratedResource, Download };
        }

        /// <summary>
        /// The file already in the presentation's media library, or null.
        /// </summary>
        protected Task<byte[]> LoadIfDownloadedMedia(MediaEntity mediaEntity)
        {
            return Task.FromResult(ReadFromMediaLibrary(mediaEntity));
        }

        /// <summary>
        /// A generated resource's content, which is also stored in the media library; null when it is none.
        /// </summary>
        protected async Task<byte[]> LoadAndCopyIfGeneratedResource(MediaEntity mediaEntity)
        {
            var content = generatedResourceLoader.LoadGeneratedResource(mediaEntity);
            if (content != null)
            {
                // The store write is awaited, so the content is stored before it is returned to
                // the caller.
                await mediaStore.AddLocalMediaBytes(LorvinoDescriptor.Lid, content, mediaEntity);
            }

            return content;
        }

        /// <summary>
        /// Downloads the media into the media library when online; null when offline or the download fails.
        /// </summary>
        protected async Task<byte[]> Download(MediaEntity mediaEntity)
        {
            // When offline the download is skipped without error, and the chain ends with null.
            if (!connectionHealthChecker.IsOnline)
            {
                return null;
            }

            var result = await mediaManager.DownloadMediaAsync(LorvinoDescriptor.Lid, mediaEntity);
            // The bytes are read back from the library path rather than taken from the result. A
            // succeeded download whose file is missing at that path therefore still yields null.
            return result.Succeeded() ? ReadFromMediaLibrary(mediaEntity) : null;
        }

        private byte[] ReadFromMediaLibrary(MediaEntity mediaEntity)
        {
            // The path is the presentation's library folder (by Lid) joined with the entity's
            // FileName. The download and the library read meet at this same path.
            var path = Path.Combine(mediaStore.GetMediaLibraryPath(LorvinoDescriptor.Lid), mediaEntity.FileName);
            return fileManager.FileExists(path) ? fileManager.ReadAllBytes(path) : null;
        }
    }
}
