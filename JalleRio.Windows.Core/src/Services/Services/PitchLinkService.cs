/*
 * Manages revocable links to a presentation. Links are created and listed under
 * api/lorvinos/{oid}/links, and updated and revoked under api/links/{linkId}. Every request
 * carries auth plus a RevocableLinkInfo body or a query. Reads give null and writes give false
 * when no response arrives.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class PitchLinkService : IPitchLinkService
    {
        private readonly IFluentRequestFactory requestFactory;

        public PitchLinkService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<string> CreateLinkAsync(Oid oid, string name, bool visibleOnAnalytics, bool viewerIdentificationRequired)
        {
            var response = await requestFactory.Create(HttpMethod.Post, LorvinoPath.Of(oid, "links"))
                .WithAuth()
                .WithJson(new RevocableLinkInfo { Name = name, VisibleOnAnalytics = visibleOnAnalytics, ViewerIdentificationRequired = viewerIdentificationRequired })
                .TrySendAsync();
            // Only the new link's id is returned. It is null when there was no response or the
            // body parsed to nothing.
            return response?.ReadJson<RevocableLinkInfo>()?.LinkId;
        }

        public async Task<bool> UpdateLinkAsync(string linkId, string name, bool visibleOnAnalytics, bool viewerIdentificationRequired)
        {
            var response = await requestFactory.Create(HttpMethod.Put, LinkPath(linkId))
                .WithAuth()
                .WithJson(new RevocableLinkInfo { LinkId = linkId, Name = name, VisibleOnAnalytics = visibleOnAnalytics, ViewerIdentificationRequired = viewerIdentificationRequired })
                .TrySendAsync();
            return response?.IsSuccess == true;
        }

        public async Task<RevocableLinkInfo[]> GetLinksAsync(Oid oid)
        {
            var response = await requestFactory.Create(HttpMethod.Get, LorvinoPath.Of(oid, "links")).WithAuth().TrySendAsync();
            return response?.ReadJson<RevocableLinkInfo[]>();
        }

        public async Task<bool> RevokeLinkAsync(string linkId, bool disableAnalytics)
        {
            var response = await requestFactory.Create(HttpMethod.Delete, LinkPath(linkId))
                .WithAuth()
                .WithQuery("disableAnalytics", disableAnalytics)
                .TrySendAsync();
            return response?.IsSuccess == true;
        }

        private static string LinkPath(string linkId)
        {
            // Escaping keeps an id containing "/" in one segment, and a null id gives api/links/
            // with an empty segment.
            return "api/links/" + Uri.EscapeDataString(linkId ?? string.Empty);
        }
    }
}
