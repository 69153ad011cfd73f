using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The XML of online presentations.
    /// </summary>
    public interface ILorvinoXmlService
    {
        /// <param name="compressedLorvinoXml">The XML zlib-compressed and Base64-encoded.</param>
        /// <returns>The backend's answer body.</returns>
        Task<ServiceRequestResult<string>> UploadLorvinoXmlAsync(Oid oid, string compressedLorvinoXml);

        /// <returns>The presentation's current XML (plain text).</returns>
        Task<ServiceRequestResult<string>> DownloadLorvinoXmlAsync(Oid oid, CancellationToken cancellationToken);
    }
}
