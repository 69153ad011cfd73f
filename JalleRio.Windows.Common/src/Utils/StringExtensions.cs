using System;
using System.Text;

namespace JalleRio.Windows.Common.Utils
{
    public static class StringExtensions
    {
        public static byte[] ToByteArray(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// The part after the last '/', without query or fragment: "a/b/c.swf?x=1" gives "c.swf".
        /// </summary>
        public static string GetLastUrlSegment(this string url)
        {
            var path = url.Split('?', '#')[0];
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// The first <paramref name="maxLength"/> characters, followed by "..." if asked for,
        /// when the text is longer.
        /// </summary>
        public static string Truncate(this string text, int maxLength, bool addEllipsis)
        {
            if (text.Length <= maxLength)
            {
                return text;
            }

            return text.Substring(0, maxLength) + (addEllipsis ? "..." : string.Empty);
        }

        /// <summary>
        /// Appends the extension unless the path already ends with it (in any case), so
        /// "a.zip" gives "a.zip.pbizw".
        /// </summary>
        public static string EnsureExtension(this string path, string extension)
        {
            return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? path : path + extension;
        }
    }
}
