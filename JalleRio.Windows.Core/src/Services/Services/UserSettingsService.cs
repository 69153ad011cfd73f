/*
 * Reads the user's settings from api/settings as raw text and writes single boolean settings under
 * api/settings/boolean_settings/{key}.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class UserSettingsService : IUserSettingsService
    {
        private readonly IFluentRequestFactory requestFactory;

        public UserSettingsService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<string> GetUserSettingsAsync()
        {
            var response = await requestFactory.Create(HttpMethod.Get, "api/settings").WithAuth().TrySendAsync();
            // Raw text is returned only on success; null covers both no response and a failed one.
            return response?.IsSuccess == true ? response.ReadString() : null;
        }

        public async Task<bool> SetBooleanSettingAsync(string key, bool value)
        {
            // The key is escaped into one path segment, and a null key leaves that segment empty.
            // The value goes in a JSON body such as { Value = true }.
            var response = await requestFactory.Create(HttpMethod.Put, "api/settings/boolean_settings/" + Uri.EscapeDataString(key ?? string.Empty))
                .WithAuth()
                .WithJson(new { Value = value })
                .TrySendAsync();
            return response?.IsSuccess == true;
        }
    }
}
