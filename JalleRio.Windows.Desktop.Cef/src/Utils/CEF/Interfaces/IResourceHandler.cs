using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// One source of answers for browser requests (editor pages, local resources, desktop service calls).
    /// </summary>
    public interface IResourceHandler
    {
        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// True when the browser may load the URL from the network itself.
        /// </summary>
        bool IsUrlValidForOnlineOperation(string url);

        /// <summary>
        /// True when this handler answers the request.
        /// </summary>
        bool IsProcessingRequest(CefRequest request);

        Task<CefRequestResponse> GetResponseAsync(CefRequest request);
    }
}
