/*
 * Pairs an integer status code with a text body for a proxied response.
 */
using System;
using System.Text;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class ProxyResponse
    {
        public int statusCode;
        public string data;

        public ProxyResponse(int statusCode, string data)
        {
            this.statusCode = statusCode;
            this.data = data;
        }

        public ProxyResponse(ResponseWithStatusCode response)
        {
            statusCode = Convert.ToInt32(response.StatusCode);
            // A null response body becomes an empty string; otherwise the bytes are decoded as
            // UTF-8.
            data = (response.Response == null) ? "" : Encoding.UTF8.GetString(response.Response);
        }
    }
}
