namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    public class UploadedFileLocation
    {
        /// <summary>
        /// The URL of the uploaded file, URL-escaped.
        /// </summary>
        public string Location { get; set; }
    }
}
