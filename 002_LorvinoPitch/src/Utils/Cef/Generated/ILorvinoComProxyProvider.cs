/*
 * Proxies authenticated requests by HTTP method name and relative URL; ProxyJsonWithAuth also
 * sends a data string, ProxyWithAuth sends none, and both complete with a ProxyResponse.
 */
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface ILorvinoComProxyProvider : IEditorServiceProviderBase
    {
        Task<ProxyResponse> ProxyJsonWithAuth(string method, string relativeUrl, string data);
        Task<ProxyResponse> ProxyWithAuth(string method, string relativeUrl);
    }
}
