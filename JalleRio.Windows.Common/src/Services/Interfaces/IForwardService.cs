using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Passes the editor's requests on to the backend and hands back the answer as it came.
    /// </summary>
    public interface IForwardService
    {
        /// <summary>
        /// Sends the request with the user's authentication and, unless data is null, a JSON body.
        /// </summary>
        Task<ResponseWithStatusCode> ForwardWithJsonDataAsync(string url, string data, HttpMethod method);

        /// <summary>
        /// Sends the request with the user's authentication and no body.
        /// </summary>
        Task<ResponseWithStatusCode> GetResponseAsync(string url, HttpMethod method);

        /// <summary>
        /// A GET without authentication.
        /// </summary>
        Task<ResponseWithStatusCode> GetResponseWithoutAuthAsync(string url);
    }
}
