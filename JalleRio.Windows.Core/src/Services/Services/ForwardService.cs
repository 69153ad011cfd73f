/*
 * Sends the editor's forwarded requests through the fluent request factory and turns each reply
 * into a ResponseWithStatusCode holding status, body and content type. The three public methods
 * differ only in whether they attach auth and a JSON body. All of them end in the shared
 * SendAsync, the one place where a reply is converted.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Passes the editor's requests on; the request factory moves their addresses onto the
    /// backend's base URL.
    /// </summary>
    public class ForwardService : IForwardService
    {
        private readonly IFluentRequestFactory requestFactory;

        public ForwardService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public Task<ResponseWithStatusCode> ForwardWithJsonDataAsync(string url, string data, HttpMethod method)
        {
            var request = requestFactory.Create(method, url).WithAuth();
            // With null data the request goes out with no body, but an empty string still gets a
            // body with a JSON content type.
            if (data != null)
            {
                request.WithContent(new StringContent(data, Encoding.UTF8, "application/json"));
            }

            return SendAsync(request);
        }

        public Task<ResponseWithStatusCode> GetResponseAsync(string url, HttpMethod method)
        {
            return SendAsync(requestFactory.Create(method, url).WithAuth());
        }

        public Task<ResponseWithStatusCode> GetResponseWithoutAuthAsync(string url)
        {
            // This is the only path here without WithAuth, so no credentials go with the request.
            return SendAsync(requestFactory.Create(HttpMethod.Get, url));
        }

        private static async Task<ResponseWithStatusCode> SendAsync(FluentRequest request)
        {
            var response = await request.SendAsync();
            // An empty body becomes null, so callers only have one case to test: a missing body
            // and a zero-length one both arrive as null.
            var body = response.Body == null || response.Body.Length == 0 ? null : response.Body;
            return new ResponseWithStatusCode(response.StatusCode, body, response.ContentType);
        }
    }
}
