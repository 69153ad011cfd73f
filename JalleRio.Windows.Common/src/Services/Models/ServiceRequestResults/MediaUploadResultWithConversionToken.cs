using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// A finalized upload of a file that is to be converted.
    /// </summary>
    public class MediaUploadResultWithConversionToken : MediaUploadResult
    {
        /// <summary>
        /// Starts the conversion of the uploaded file.
        /// </summary>
        public MediaConversionToken ConversionToken { get; set; }
    }
}
