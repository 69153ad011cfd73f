using System.Net.Http;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    public interface IHttpContentCreator
    {
        /// <summary>
        /// The public fields and properties of data as form-URL-encoded content.
        /// </summary>
        HttpContent CreateFormUrlEncodedContentFromObject(object data);
    }
}
