/*
 * Media upload contract: input comes from a file insert dialog, a URL, base64 content or a local
 * path, each upload yields a MediaUploadToken, and GetUploadStatus reports progress for an upload
 * ID.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IMediaUploadProvider : IEditorServiceProviderBase
    {
        Task<MediaUploadStatusResult> GetUploadStatus(string uploadId);
        Task<CustomFileResult> LaunchFileInsertDialog(FileInsertDialogFilter allowedTypes);
        Task<MediaUploadToken> UploadFromUrl(string url);
        /// <summary>
        /// conversion picks a ConversionRequirement for the upload, and format is null when
        /// omitted.
        /// </summary>
        Task<MediaUploadToken> UploadMediaFromBase64(ConversionRequirement conversion, string filename, string content, string format = null);
        Task<MediaUploadToken> UploadMediaFromPath(ConversionRequirement conversion, string filepath, string format = null);
    }
}
