// Stand-in for Xilium.CefGlue's CefRequest (CEF is not served here): a request the browser makes, as the resource handlers see it.
using System.Collections.Specialized;

namespace Xilium.CefGlue
{
    public sealed class CefRequest
    {
        private NameValueCollection headers = new NameValueCollection();

        public string Url { get; set; }

        public string Method { get; set; } = "GET";

        public CefPostData PostData { get; set; }

        public NameValueCollection GetHeaderMap() => new NameValueCollection(headers);

        public void SetHeaderMap(NameValueCollection headerMap) => headers = new NameValueCollection(headerMap ?? new NameValueCollection());
    }
}
