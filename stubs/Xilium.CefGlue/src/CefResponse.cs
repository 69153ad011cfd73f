// Stand-in for Xilium.CefGlue's CefResponse (CEF is not served here): the status, MIME type and headers a resource handler answers with.
using System.Collections.Specialized;

namespace Xilium.CefGlue
{
    public sealed class CefResponse
    {
        private NameValueCollection headers = new NameValueCollection();

        public static CefResponse Create() => new CefResponse();

        public int Status { get; set; }

        public string StatusText { get; set; }

        public string MimeType { get; set; }

        public void SetHeaderMap(NameValueCollection headerMap) => headers = new NameValueCollection(headerMap ?? new NameValueCollection());
    }
}
