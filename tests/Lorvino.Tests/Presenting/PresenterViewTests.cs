/*
 * Serves the presenter browser's requests from files on disk instead of the network. Browser
 * subclasses the program's PresenterViewRequestHandler around a resource handler and loader that
 * read through an IFileManager. The test's fake file manager maps each Windows-style relative path
 * into a temporary folder, where each file's content is its own file name. Load reports a URL's
 * outcome as the MIME type and body, the HTTP status, or network when no handler takes the
 * request.
 */
using System;
using System.IO;
using System.Text;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Factories;
using Lorvino.Pitch.Utils.Cef;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Tests.Presenting
{
    public class PresenterViewTests
    {
        /// <summary>
        /// The presenter window's request handler, as its browser asks it for each request.
        /// </summary>
        private class Browser : PresenterViewRequestHandler
        {
            public Browser(IFileManager files)
                : base(new PresenterViewResourceHandler(new PresenterViewLoader(new CefRequestResponseFactory(files), null, files)))
            {
            }

            public string Load(string url)
            {
                var request = new CefRequest { Url = url };
                // Browser and frame are passed as null. A null handler means the request is left
                // to the network.
                var handler = GetResourceHandler(null, null, request);
                if (handler == null)
                {
                    return "network";
                }

                // The handler is waited on synchronously; its third result is not needed.
                var (response, body, _) = handler.ServeAsync(request).Result;
                // Only status 200 yields type and body; any other status is returned as its
                // number.
                return response.Status == 200 ? response.MimeType + " " + Encoding.UTF8.GetString(body) : response.Status.ToString();
            }
        }

        [Fact]
        public void ThePresentUrlAndTheEditorsAssetsAreAnsweredFromTheLocalFiles()
        {
            // The program's folder, which holds the editor's files; the program names them the
            // Windows way (editor\lib\x.js) relative to it.
            var folder = Path.Combine(Path.GetTempPath(), "presenter-" + Guid.NewGuid().ToString("N"));
            // Backslashes become the platform separator, so editor\lib\x.js turns into
            // editor/lib/x.js where '/' is used.
            Func<object, string> local = path => Path.Combine(folder, ((string)path).Replace('\\', Path.DirectorySeparatorChar));
            foreach (var file in new[] { @"editor\pitch-presenterview.html", @"editor\main.js", @"editor\lib\x.js", @"editor\css\a.css", @"editor\fonts\f.woff" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(local(file)));
                // Each file holds its own name, so a response body shows which file answered.
                File.WriteAllText(local(file), Path.GetFileName(local(file)));
            }

            var disk = new FileManager();
            // Only FileExists, ReadTextFile and ReadAllBytes are redirected into the folder; other
            // members return empty values.
            var files = new Fake<IFileManager>().On("FileExists", a => disk.FileExists(local(a[0])))
                .On("ReadTextFile", a => disk.ReadTextFile(local(a[0]))).On("ReadAllBytes", a => disk.ReadAllBytes(local(a[0])));
            try
            {
                var browser = new Browser(files.Object);

                // The present page is answered as HTML from pitch-presenterview.html.
                Assert.Equal("text/html pitch-presenterview.html", browser.Load("https://lorvino.com/p/oid7/present/"));
                Assert.Equal("application/javascript main.js", browser.Load("https://cdn-a.lorvino.com/client-js/main.js"));
                // The query string plays no part in the mapping, and the lib subfolder is kept.
                Assert.Equal("application/javascript x.js", browser.Load("https://cdn-a.lorvino.com/client-js/lib/x.js?v=2"));
                Assert.Equal("text/css a.css", browser.Load("https://cdn-a.lorvino.com/client-js/css/a.css"));
                // Fonts come under a different path prefix from scripts but still map into
                // editor\fonts.
                Assert.Equal("font/woff f.woff", browser.Load("https://cdn-a.lorvino.com/assets/common/fonts/f.woff"));
                // An asset path whose file is absent gives 404 rather than falling back to the
                // network.
                Assert.Equal("404", browser.Load("https://cdn-a.lorvino.com/client-js/missing.js"));
                // An edit page is not handled at all.
                Assert.Equal("network", browser.Load("https://lorvino.com/p/oid7/edit"));
            }
            finally
            {
                // Removes the temporary tree even when an assert fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
