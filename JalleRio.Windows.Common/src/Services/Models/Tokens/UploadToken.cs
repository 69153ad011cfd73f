namespace JalleRio.Windows.Common.Services.Models.Tokens
{
    /// <summary>
    /// The media upload service's answer to initializing an upload; the upload and finalize
    /// requests of the same file carry it back.
    /// </summary>
    public class UploadToken
    {
        public string Token { get; set; }
    }
}
