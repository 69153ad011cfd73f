using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The application object the browser runtime is started with, in the program and in its
    /// subprocesses; the program's browsers need no app-level handlers, so the runtime's defaults stand.
    /// </summary>
    public class WpfCefApp : CefApp
    {
    }
}
