using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// One file a finished conversion produced. It is passed on to the editor, so it keeps the
    /// editor's field name.
    /// </summary>
    public class ConvertedMediaEntry
    {
        [JsonProperty("media_url")]
        public string MediaUrl { get; set; }
    }
}
