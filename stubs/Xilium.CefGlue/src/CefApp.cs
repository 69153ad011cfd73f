// Stand-in for Xilium.CefGlue's CefApp (CEF is not served here): the per-process application hooks.
namespace Xilium.CefGlue
{
    public abstract class CefApp
    {
        /// <summary>Called before CEF reads its command line; processType is empty in the browser process.</summary>
        protected internal virtual void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
        }
    }
}
