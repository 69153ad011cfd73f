/*
 * Signs in, refreshes and ends backend sessions at api/sessions, and reads the account at
 * api/account. These calls use SendAsync and read the response directly instead of going through
 * TrySendAsync.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class UserService : IUserService
    {
        private readonly IFluentRequestFactory requestFactory;

        public UserService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<SessionData> LoginAsync(string email, string password, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Post, "api/sessions")
                .WithJson(new { Email = email, Password = password })
                .SendAsync(cancellationToken);
            return response.ReadJson<SessionData>();
        }

        public async Task<SessionData> RefreshSessionAsync(string sessionToken, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Post, "api/sessions/refresh")
                .WithSessionToken(sessionToken)
                .SendAsync(cancellationToken);
            return response.ReadJson<SessionData>();
        }

        public async Task<UserAccount> GetUserAccountAsync(CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Get, "api/account").WithAuth().SendAsync(cancellationToken);
            return response.ReadJson<UserAccount>();
        }

        public async Task LogoutAsync(string sessionToken)
        {
            // The response is ignored; only completion, or an exception from SendAsync, reaches
            // the caller.
            await requestFactory.Create(HttpMethod.Delete, "api/sessions").WithSessionToken(sessionToken).SendAsync();
        }
    }
}
