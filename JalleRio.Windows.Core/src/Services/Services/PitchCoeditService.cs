/*
 * Posts a presentation's XML together with its sync information to api/lorvinos/{oid}/coedit and
 * returns the parsed CoeditUploadResult.
 */
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models.Coedit;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class PitchCoeditService : IPitchCoeditService
    {
        private readonly IFluentRequestFactory requestFactory;

        public PitchCoeditService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<CoeditUploadResult> UploadLorvinoXmlAsync(Oid oid, string lorvinoXml, string syncInfo)
        {
            var response = await requestFactory.Create(HttpMethod.Post, LorvinoPath.Of(oid, "coedit"))
                .WithAuth()
                .WithJson(new { LorvinoXml = lorvinoXml, SyncInfo = syncInfo })
                .TrySendAsync();
            // The result is null when no response arrived. A failed response is still parsed, so
            // the result reflects whatever its body holds.
            return response?.ReadJson<CoeditUploadResult>();
        }
    }
}
