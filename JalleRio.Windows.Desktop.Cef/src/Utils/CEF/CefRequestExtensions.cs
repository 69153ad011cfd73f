/*
 * Helpers for reading a browser request: a case-insensitive check for the GET method, and a copy
 * of the request's headers into a dictionary.
 */
using System;
using System.Collections.Generic;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    public static class CefRequestExtensions
    {
        public static bool IsGetRequest(this CefRequest request)
        {
            // The comparison ignores case, so "get" counts as well.
            return string.Equals(request.Method, "GET", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The request headers by name (case-insensitive); a header given several times keeps its values comma-joined.
        /// </summary>
        public static Dictionary<string, string> GetHeadersAsDictionary(this CefRequest request)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var headerMap = request.GetHeaderMap();
            foreach (string name in headerMap.AllKeys)
            {
                // Null names are skipped because the dictionary cannot take a null key.
                if (name != null)
                {
                    headers[name] = headerMap[name];
                }
            }

            return headers;
        }
    }
}
