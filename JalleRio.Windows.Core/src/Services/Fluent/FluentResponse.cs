using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace JalleRio.Windows.Services.Fluent
{
    /// <summary>
    /// A backend answer: its status and body.
    /// </summary>
    public class FluentResponse
    {
        public FluentResponse(HttpStatusCode statusCode, byte[] body, string contentType)
        {
            StatusCode = statusCode;
            Body = body;
            ContentType = contentType;
        }

        public HttpStatusCode StatusCode { get; }

        public byte[] Body { get; }

        public string ContentType { get; }

        public bool IsSuccess => (int)StatusCode >= 200 && (int)StatusCode < 300;

        public string ReadString()
        {
            return Body == null ? null : Encoding.UTF8.GetString(Body);
        }

        /// <summary>
        /// The JSON body of a successful answer; default when the answer failed or its body is not
        /// JSON of the type.
        /// </summary>
        public T ReadJson<T>()
        {
            var text = ReadString();
            if (!IsSuccess || string.IsNullOrWhiteSpace(text))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
