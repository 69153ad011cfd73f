using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The uploaded file as the media upload service reports it when the upload is finalized, in
    /// the same fields the editor's media results use.
    /// </summary>
    public class MediaUploadResult
    {
        [JsonProperty("media_id")]
        public string MediaId { get; set; }

        [JsonProperty("media_url")]
        public string MediaUrl { get; set; }

        [JsonProperty("mime")]
        public string MimeType { get; set; }
    }
}
