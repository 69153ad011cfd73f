/*
 * Uploads and downloads a presentation's compressed XML at api/lorvinos/{oid}/xml. Each outcome is
 * wrapped in a ServiceRequestResult holding a success flag and text.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class LorvinoXmlService : ILorvinoXmlService
    {
        private readonly IFluentRequestFactory requestFactory;

        public LorvinoXmlService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<ServiceRequestResult<string>> UploadLorvinoXmlAsync(Oid oid, string compressedLorvinoXml)
        {
            var response = await requestFactory.Create(HttpMethod.Put, LorvinoPath.Of(oid, "xml"))
                .WithAuth()
                .WithJson(new { CompressedXml = compressedLorvinoXml })
                .TrySendAsync();
            // The body text is kept even on failure, so a caller can read what the backend
            // answered. With no response the result is false and null.
            return new ServiceRequestResult<string>(response?.IsSuccess == true, response?.ReadString());
        }

        public async Task<ServiceRequestResult<string>> DownloadLorvinoXmlAsync(Oid oid, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Get, LorvinoPath.Of(oid, "xml")).WithAuth().TrySendAsync(cancellationToken);
            // Unlike the upload, the text is only read on success, so a failed download never
            // hands back an error body as if it were XML.
            return new ServiceRequestResult<string>(response?.IsSuccess == true, response?.IsSuccess == true ? response.ReadString() : null);
        }
    }
}
