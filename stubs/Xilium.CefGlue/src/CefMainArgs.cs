// Stand-in for Xilium.CefGlue's CefMainArgs (CEF is not served here): the command line the process was started with.
namespace Xilium.CefGlue
{
    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
            Args = args ?? new string[0];
        }

        public string[] Args { get; }
    }
}
