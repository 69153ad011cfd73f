using System;
using System.Configuration;
using System.Net.Http;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Fluent
{
    /// <summary>
    /// Builds the backend's requests against the base URL of the program's BackendBaseUrl
    /// setting; the requests carry the signed-in user's tokens from the service token store.
    /// </summary>
    public class FluentRequestFactory : IFluentRequestFactory
    {
        public const string BaseUrlSettingName = "BackendBaseUrl";

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false });

        private readonly IServiceTokenStore serviceTokenStore;

        /// <param name="settings">The program's settings, which hold the BackendBaseUrl setting.</param>
        public FluentRequestFactory(IServiceTokenStore serviceTokenStore, ApplicationSettingsBase settings)
            : this(serviceTokenStore, settings?[BaseUrlSettingName] as string
                                      ?? throw new InvalidOperationException($"The program has no {BaseUrlSettingName} setting."))
        {
        }

        public FluentRequestFactory(IServiceTokenStore serviceTokenStore, string baseUrl)
        {
            this.serviceTokenStore = serviceTokenStore;
            BaseUrl = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/", UriKind.Absolute);
        }

        public Uri BaseUrl { get; }

        public FluentRequest Create(HttpMethod method, string pathOrUrl)
        {
            return new FluentRequest(Client, method, ToBackendUrl(pathOrUrl), serviceTokenStore);
        }

        /// <summary>
        /// A path is taken relative to the base URL. An absolute http(s) address on another host is
        /// moved onto the base URL with its host as the first path segment
        /// (https://lorvino.example/api/x?y becomes {base}lorvino.example/api/x?y), so
        /// every request reaches the backend the setting names.
        /// </summary>
        public Uri ToBackendUrl(string pathOrUrl)
        {
            if (!Uri.TryCreate(pathOrUrl, UriKind.Absolute, out var url) || (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
            {
                return new Uri(BaseUrl, pathOrUrl.TrimStart('/'));
            }

            if (url.Scheme == BaseUrl.Scheme && url.Authority == BaseUrl.Authority)
            {
                return url;
            }

            return new Uri(BaseUrl, url.Host + url.PathAndQuery);
        }
    }
}
