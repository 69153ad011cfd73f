using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Newtonsoft.Json.Linq;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Answers the editor's co-editing commits: the editor posts its xml with the SyncInfo of its
    /// last merge ({"LorvinoXml": …, "SyncInfo": …}) and gets the coedit server's merge result
    /// back as JSON, sent with the user's sign-in.
    /// </summary>
    public class CoeditRequestHandler : BaseResourceLoaderWithUrlMapping, ICoeditResourceHandler
    {
        public const string CoeditUrl = "https://js-desktop-coedit/";

        private readonly IPitchCoeditService coeditService;
        private readonly ISerializationHelper serializationHelper;

        public CoeditRequestHandler(ICefRequestResponseFactory cefRequestResponseFactory, IPitchCoeditService coeditService,
            ISerializationHelper serializationHelper) : base(cefRequestResponseFactory)
        {
            this.coeditService = coeditService;
            this.serializationHelper = serializationHelper;
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlTaskMapping("^" + Regex.Escape(CoeditUrl) + @"commit\/?$", (request, _) => CommitAsync(request))
            };
        }

        /// <summary>
        /// Only a co-edited presentation that exists online is merged (409 otherwise); 503 when the
        /// coedit server could not be reached.
        /// </summary>
        private async Task<CefRequestResponse> CommitAsync(CefRequest request)
        {
            var lorvinoDescriptor = LorvinoDescriptor;
            if (lorvinoDescriptor == null || !lorvinoDescriptor.Oid.IsValid() || lorvinoDescriptor.LorvinoState?.IsCoeditEnabled != true)
            {
                return StatusResponse(HttpStatusCode.Conflict);
            }

            var commit = JObject.Parse(GetPostDataContentAsString(request.PostData));
            var result = await coeditService.UploadLorvinoXmlAsync(lorvinoDescriptor.Oid, (string)commit["LorvinoXml"], (string)commit["SyncInfo"]);
            return result == null ? StatusResponse(HttpStatusCode.ServiceUnavailable) : result.ToJsonResponse(serializationHelper);
        }

        private static CefRequestResponse StatusResponse(HttpStatusCode statusCode)
        {
            return new byte[0].ToResponse(new CefRequestResponseDetails { StatusCode = statusCode });
        }
    }
}
