/*
 * Uploads a presentation's preview images to api/lorvinos/{oid}/previews and reports whether the
 * backend accepted them. The byte array is handed unchanged to WithForm as the request body.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class PreviewUploaderService : IPreviewUploaderService
    {
        private readonly IFluentRequestFactory requestFactory;

        public PreviewUploaderService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<bool> UploadAsync(Oid oid, byte[] previews, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Put, LorvinoPath.Of(oid, "previews"))
                .WithAuth()
                .WithForm(previews)
                .TrySendAsync(cancellationToken);
            // The result is false both when no response arrived and when the backend refused the
            // upload.
            return response?.IsSuccess == true;
        }
    }
}
