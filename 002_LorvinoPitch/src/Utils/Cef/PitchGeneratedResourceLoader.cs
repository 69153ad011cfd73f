using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Lorvino.Pitch.Utils.IO;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Serves the page graphics generated for PDF media: a PDF's first page is shown from the
    /// graphic shipped under the editor's symbols folder, when there is one.
    /// </summary>
    public class PitchGeneratedResourceLoader : IGeneratedResourceLoader
    {
        private readonly IPdfToSwfMediaHelper pdfToSwfMediaHelper;
        private readonly IMediaManager mediaManager;
        private readonly IFileManager fileManager;

        public PitchGeneratedResourceLoader(IPdfToSwfMediaHelper pdfToSwfMediaHelper, IMediaManager mediaManager,
            IFileManager fileManager)
        {
            this.pdfToSwfMediaHelper = pdfToSwfMediaHelper;
            this.mediaManager = mediaManager;
            this.fileManager = fileManager;
        }

        /// <summary>
        /// The generated graphics do not depend on the presentation.
        /// </summary>
        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
        }

        public bool IsUrlValidForOnlineOperation(string url)
        {
            return false;
        }

        public bool IsProcessingRequest(CefRequest request)
        {
            return GetGeneratedResourcePath(mediaManager.CreateMediaEntity(request.Url)) != null;
        }

        public Task<CefRequestResponse> GetResponseAsync(CefRequest request)
        {
            var content = LoadGeneratedResource(mediaManager.CreateMediaEntity(request.Url));
            // The graphic answers the PDF's URL, so its type is not the one the URL names.
            return Task.FromResult(content?.ToResponse(new CefRequestResponseDetails { MimeType = MimeMappings.GetMimeType(".swf") }));
        }

        public byte[] LoadGeneratedResource(MediaEntity mediaEntity)
        {
            var path = GetGeneratedResourcePath(mediaEntity);
            return path == null ? null : fileManager.ReadAllBytes(path);
        }

        /// <summary>
        /// The path of the media's generated graphic when it exists on disk, else null.
        /// </summary>
        private string GetGeneratedResourcePath(MediaEntity mediaEntity)
        {
            var generatedResource = pdfToSwfMediaHelper.GetGeneratedResourceSwfMediaEntity(mediaEntity);
            var path = generatedResource?.GeneratedResourceSwfPath;
            return path != null && fileManager.FileExists(path) ? path : null;
        }
    }
}
