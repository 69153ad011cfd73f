/*
 * Extends the shared media loader so that media can also be served from Pitch template assets. The
 * ordered load steps put a template-asset lookup after the lookup of already downloaded media and
 * before generated resources and downloading. When the template store has bytes for the media file
 * name, they are also stored as local media for the current descriptor.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Entities;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Overridden MediaResourceLoader to provide the pitch specific media handling (using templates to get media)
    /// </summary>
    public class PitchMediaResourceLoader : MediaResourceLoader
    {
        private readonly IMediaStore mediaStore;
        private readonly IPitchTemplateStore templateStore;

        public PitchMediaResourceLoader(IMediaManager mediaManager, IFileManager fileManager, IMediaStore mediaStore,
            IGeneratedResourceLoader generatedResourceLoader, IConnectionHealthChecker connectionHealthChecker,
            IPitchTemplateStore templateStore)
            : base(mediaManager, fileManager, mediaStore, generatedResourceLoader, connectionHealthChecker)
        {
            this.mediaStore = mediaStore;
            this.templateStore = templateStore;
        }

        /// <summary>
        /// The order matters: the template-asset step runs after the downloaded-media check and
        /// before the generated-resource and Download steps.
        /// </summary>
        protected override System.Func<MediaEntity, Task<byte[]>>[] InitializeMediaLoadFunctionalities()
        {
            return new System.Func<MediaEntity, Task<byte[]>>[]
            {
                LoadIfDownloadedMedia,
                LoadAndCopyIfDownloadedTemplateAsset,
                LoadAndCopyIfGeneratedResource,
                Download,
            };
        }
        
        public virtual async Task<byte[]> LoadAndCopyIfDownloadedTemplateAsset(MediaEntity mediaEntity)
        {
            // Looks up the asset by the media entity's file name alone, and returns null when the
            // template store has nothing for it.
            var mediaBytes = await templateStore.GetTemplateAsset(mediaEntity.FileName);

            if (mediaBytes != null)
            {
                // Copies the found bytes into the media store under the current descriptor's Lid
                // before returning them. The caller still receives the same bytes.
                await mediaStore.AddLocalMediaBytes(LorvinoDescriptor.Lid, mediaBytes, mediaEntity);
            }

            return mediaBytes;
        }
    }
}
