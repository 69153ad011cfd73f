using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Fluent
{
    /// <summary>
    /// Builds the backend's requests against the base URL of the program's <c>BackendBaseUrl</c>
    /// setting; the requests carry the signed-in user's tokens from the service token store.
    /// </summary>
    public class FluentRequestFactory : IFluentRequestFactory
    {
        public const string BaseUrlSettingName = "BackendBaseUrl";

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false });

        private readonly IServiceTokenStore serviceTokenStore;

        /// <param name="baseUrl">Null to read the <c>BackendBaseUrl</c> setting of the running program.</param>
        public FluentRequestFactory(IServiceTokenStore serviceTokenStore, string baseUrl = null)
        {
            this.serviceTokenStore = serviceTokenStore;
            var url = baseUrl ?? ReadBaseUrlSetting();
            BaseUrl = new Uri(url.EndsWith("/") ? url : url + "/", UriKind.Absolute);
        }

        public Uri BaseUrl { get; }

        public FluentRequest Create(HttpMethod method, string pathOrUrl)
        {
            return new FluentRequest(Client, method, ToBackendUrl(pathOrUrl), serviceTokenStore);
        }

        /// <summary>
        /// A path is taken relative to the base URL. An absolute http(s) address on another host is
        /// moved onto the base URL with its host as the first path segment
        /// (<c>https://lorvino.example/api/x?y</c> becomes <c>{base}lorvino.example/api/x?y</c>), so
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

        /// <summary>
        /// The program keeps its settings in an internal ApplicationSettingsBase class (e.g.
        /// Lorvino.Pitch.Properties.Settings); it is found in the entry assembly by the setting's name.
        /// </summary>
        private static string ReadBaseUrlSetting()
        {
            Type[] types;
            try
            {
                types = Assembly.GetEntryAssembly()?.GetTypes() ?? new Type[0];
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }

            var settingsType = types.FirstOrDefault(type =>
                typeof(ApplicationSettingsBase).IsAssignableFrom(type) && type.GetProperty(BaseUrlSettingName, BindingFlags.Public | BindingFlags.Instance) != null);
            var settings = settingsType?.GetProperty("Default", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as ApplicationSettingsBase;
            return settings?[BaseUrlSettingName] as string
                   ?? throw new InvalidOperationException($"The program has no {BaseUrlSettingName} setting.");
        }
    }
}
