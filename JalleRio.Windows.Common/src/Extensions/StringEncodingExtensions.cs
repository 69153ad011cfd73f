/*
 * Encodes a string's UTF-8 bytes as base64: "hi" gives "aGk=". A null string throws.
 */
using System;
using System.Text;

namespace JalleRio.Windows.Common.Extensions
{
    public static class StringEncodingExtensions
    {
        public static string GetBase64StringFromUtf8EncodedString(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
