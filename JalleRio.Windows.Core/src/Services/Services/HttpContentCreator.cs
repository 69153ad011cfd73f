/*
 * Turns an object's public instance fields and readable, non-indexed properties into an
 * application/x-www-form-urlencoded body. Reflection collects the name/value pairs, ToText renders
 * each value in the invariant culture, and Encode joins and URL-encodes them into ASCII bytes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Services.Services
{
    public class HttpContentCreator : IHttpContentCreator
    {
        public HttpContent CreateFormUrlEncodedContentFromObject(object data)
        {
            var type = data.GetType();
            // Fields come first, then properties, in the order reflection returns them. Indexers
            // are skipped because GetValue without index arguments would throw for them. For new {
            // A = 1, B = true } the pairs are A=1 and B=true.
            var values = type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(field => new KeyValuePair<string, string>(field.Name, ToText(field.GetValue(data))))
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                    .Select(property => new KeyValuePair<string, string>(property.Name, ToText(property.GetValue(data)))));
            var content = new ByteArrayContent(Encode(values));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return content;
        }

        /// <summary>
        /// name=value&amp;…, each part URL-encoded. Unlike FormUrlEncodedContent on .NET
        /// Framework it takes values of any length (preview images run to megabytes).
        /// </summary>
        public static byte[] Encode(IEnumerable<KeyValuePair<string, string>> values)
        {
            // ASCII is enough because UrlEncode leaves only ASCII characters. A null value becomes
            // empty, giving "name=".
            return Encoding.ASCII.GetBytes(string.Join("&", values.Select(pair =>
                WebUtility.UrlEncode(pair.Key) + "=" + WebUtility.UrlEncode(pair.Value ?? string.Empty))));
        }

        private static string ToText(object value)
        {
            // A bool is written in lower case where Convert.ToString would give True or False, and
            // a null value yields an empty string.
            return value is bool flag ? (flag ? "true" : "false") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
