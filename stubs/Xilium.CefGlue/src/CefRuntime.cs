// Stand-in for Xilium.CefGlue's CefRuntime (CEF is not served here): no native library is loaded; the runtime only tells subprocesses from the main process and keeps whether it is initialized.
using System;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        private static bool loaded;

        public static bool IsInitialized { get; private set; }

        public static void Load() => loaded = true;

        /// <summary>
        /// CEF starts its subprocesses with a "--type=" switch; any other process is the main (browser) process, for which -1 is returned.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            return CefCommandLine.Parse(args.Args).HasSwitch("type") ? 0 : -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            if (IsInitialized) throw new InvalidOperationException("CEF runtime is already initialized.");
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            IsInitialized = true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static bool AddCrossOriginWhitelistEntry(string sourceOrigin, string targetProtocol, string targetDomain, bool allowTargetSubdomains)
        {
            return !string.IsNullOrEmpty(sourceOrigin) && !string.IsNullOrEmpty(targetProtocol);
        }
    }
}
