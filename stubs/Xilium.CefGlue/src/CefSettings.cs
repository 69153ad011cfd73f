// Stand-in for Xilium.CefGlue's CefSettings (CEF is not served here): the runtime options the program sets.
namespace Xilium.CefGlue
{
    public sealed class CefSettings
    {
        public bool SingleProcess { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public string LogFile { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string UserDataPath { get; set; }
    }
}
