/*
 * Registers the CEF cross-origin whitelist entries that let pages from the two slides.example
 * origins reach the listed hosts, and their subdomains, over the listed schemes.
 */
#region

using JalleRio.Windows.Desktop.Utils.CEF;
using Xilium.CefGlue;

#endregion

namespace Lorvino.Pitch.Utils.Cef
{
    public class PitchCefRuntimeWrapper : CefRuntimeBase
    {
        public override void Initialize()
        {
            // Arguments are source origin, target scheme, target domain, and whether subdomains of
            // the target also match; http and https need separate entries.
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "http", "slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "https", "slides.example", true);

            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "https", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://www.slides.example", "http", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "http", "cdn-a.slides.example", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "s3.amazonaws.com", true);
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "http", "s3.amazonaws.com", true);

            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "media.slidesusercontent.example", true);
            // Lets the editor page reach the js-desktop-service host, whose https prefix
            // IsFilteringRequest checks before any other rule.
            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "js-desktop-service", true);

            CefRuntime.AddCrossOriginWhitelistEntry("https://slides.example", "https", "editorsessionregistry.slides.example", true);
        }
    }
}
