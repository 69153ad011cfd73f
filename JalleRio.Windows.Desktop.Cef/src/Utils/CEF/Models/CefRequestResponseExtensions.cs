using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    public static class CefRequestResponseExtensions
    {
        public const string TextMimeType = "text/html";
        public const string JsonMimeType = "application/json";

        /// <summary>
        /// The text as UTF-8; without details it is answered 200 as text/html (a page or a plain value).
        /// </summary>
        public static CefRequestResponse ToResponse(this string text, CefRequestResponseDetails details = null)
        {
            var data = text == null ? null : Encoding.UTF8.GetBytes(text);
            return data.ToResponse(details ?? new CefRequestResponseDetails { MimeType = TextMimeType });
        }

        public static CefRequestResponse ToResponse(this byte[] data, CefRequestResponseDetails details = null)
        {
            return new CefRequestResponse(details ?? new CefRequestResponseDetails(), data);
        }

        /// <summary>
        /// The value serialized to JSON, answered 200 as application/json.
        /// </summary>
        public static CefRequestResponse ToJsonResponse(this object value, ISerializationHelper serializationHelper)
        {
            return serializationHelper.Serialize(value).ToResponse(new CefRequestResponseDetails { MimeType = JsonMimeType });
        }
    }
}
