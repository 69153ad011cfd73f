using System;
using System.Net.Http;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Builds the backend's HTTP requests.
    /// </summary>
    public interface IFluentRequestFactory
    {
        /// <summary>
        /// The backend's base URL, read from the program's BackendBaseUrl setting.
        /// </summary>
        Uri BaseUrl { get; }

        /// <summary>
        /// A request to a path relative to the base URL, or to an absolute address, which is moved
        /// onto the base URL so that every request reaches the configured backend.
        /// </summary>
        FluentRequest Create(HttpMethod method, string pathOrUrl);
    }
}
