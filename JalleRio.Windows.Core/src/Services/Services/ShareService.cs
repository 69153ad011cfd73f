/*
 * Fetches a contact list from api/contacts, passing two boolean filters as query parameters.
 */
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class ShareService : IShareService
    {
        private readonly IFluentRequestFactory requestFactory;

        public ShareService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        /// <returns>Null when the list could not be loaded.</returns>
        public async Task<LorvinoUserContactList> GetLorvinoUserContactListAsync(bool filterOutHiddenMembers, bool filterOutZenUsers)
        {
            // Both filters are always sent, false as well as true, so the backend gets an explicit
            // value for each.
            var response = await requestFactory.Create(HttpMethod.Get, "api/contacts")
                .WithAuth()
                .WithQuery("filterOutHiddenMembers", filterOutHiddenMembers)
                .WithQuery("filterOutZenUsers", filterOutZenUsers)
                .TrySendAsync();
            // The null that the doc comment promises comes from a missing response. A response
            // that arrived but failed is still handed to ReadJson.
            return response?.ReadJson<LorvinoUserContactList>();
        }
    }
}
