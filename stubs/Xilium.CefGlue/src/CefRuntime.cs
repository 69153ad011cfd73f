// Stand-in for Xilium.CefGlue's CefRuntime (CEF is not served here): no native library is loaded; the runtime only tells subprocesses from the main process and keeps whether it is initialized.
using System;
using System.Linq;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        private static bool loaded;
        private static bool initialized;

        public static void Load() => loaded = true;

        /// <summary>
        /// CEF starts its subprocesses with a "--type=" switch; any other process is the main (browser) process, for which -1 is returned.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            return args.Args.Any(arg => arg.StartsWith("--type=")) ? 0 : -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            if (initialized) throw new InvalidOperationException("CEF runtime is already initialized.");
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            initialized = true;
        }

        public static void Shutdown()
        {
            initialized = false;
        }

        public static bool AddCrossOriginWhitelistEntry(string sourceOrigin, string targetProtocol, string targetDomain, bool allowTargetSubdomains)
        {
            return !string.IsNullOrEmpty(sourceOrigin) && !string.IsNullOrEmpty(targetProtocol);
        }
    }
}
