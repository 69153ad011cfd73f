/*
 * Looks up a mime type from the extension of a local path or a URL. It strips any query and
 * fragment, takes the text after the last slash or backslash, and takes the extension from the
 * last dot in that name. Any extension that is not in the table falls back to the default type.
 */
using System;
using System.Collections.Generic;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Mime types by file extension, for local files and URLs.
    /// </summary>
    public static class MimeMappings
    {
        public const string DefaultMimeType = "application/octet-stream";

        /// <summary>
        /// Case-insensitive, so ".PNG" finds the same entry as ".png"; the keys keep the leading
        /// dot because the extracted extension includes it.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypesByExtension =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { ".html", "text/html" }, { ".htm", "text/html" }, { ".txt", "text/plain" },
                { ".css", "text/css" }, { ".js", "application/javascript" }, { ".json", "application/json" },
                { ".xml", "text/xml" }, { ".svg", "image/svg+xml" }, { ".png", "image/png" },
                { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
                { ".bmp", "image/bmp" }, { ".ico", "image/x-icon" }, { ".webp", "image/webp" },
                { ".tif", "image/tiff" }, { ".tiff", "image/tiff" },
                { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" },
                { ".otf", "font/otf" }, { ".eot", "application/vnd.ms-fontobject" },
                { ".mp4", "video/mp4" }, { ".m4v", "video/mp4" }, { ".webm", "video/webm" },
                { ".mov", "video/quicktime" }, { ".avi", "video/x-msvideo" }, { ".wmv", "video/x-ms-wmv" },
                { ".mp3", "audio/mpeg" }, { ".m4a", "audio/mp4" }, { ".wav", "audio/wav" }, { ".ogg", "audio/ogg" },
                { ".pdf", "application/pdf" }, { ".swf", "application/x-shockwave-flash" }, { ".zip", "application/zip" },
            };

        /// <summary>
        /// The mime type of the extension of a path or URL (query and fragment ignored); the default
        /// for an unknown or missing extension.
        /// </summary>
        public static string GetMimeType(string pathOrUrl)
        {
            if (string.IsNullOrEmpty(pathOrUrl))
            {
                return DefaultMimeType;
            }

            // The query and fragment go first, so "a.css?x=1.js" yields ".css".
            var path = pathOrUrl.Split('?', '#')[0];
            // Both separators are checked; when there are none, -1 + 1 gives 0 and the whole
            // string is the file name, and a dot in a folder name is never counted.
            var fileName = path.Substring(Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\')) + 1);
            var dot = fileName.LastIndexOf('.');
            // Example: "x.tar.gz" gives ".gz", which is unknown and so returns the default;
            // "README" has no dot, and the empty extension also returns the default.
            var extension = dot < 0 ? string.Empty : fileName.Substring(dot);
            return MimeTypesByExtension.TryGetValue(extension, out var mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
