// Stand-in for Xilium.CefGlue's CefRuntime (CEF is not served here): no native library is loaded; the runtime only keeps its settings and cross-origin whitelist.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xilium.CefGlue
{
    public static class CefRuntime
    {
        private static readonly List<Tuple<string, string, string, bool>> whitelist = new List<Tuple<string, string, string, bool>>();
        private static bool loaded;

        public static bool IsInitialized { get; private set; }

        public static CefSettings Settings { get; private set; }

        public static void Load() => loaded = true;

        /// <summary>
        /// CEF starts its subprocesses with a "--type=" switch; any other process is the main (browser) process, for which -1 is returned.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            var commandLine = CefCommandLine.Parse(args.Args);
            if (!commandLine.HasSwitch("type")) return -1;
            application?.OnBeforeCommandLineProcessing(commandLine.GetSwitchValue("type"), commandLine);
            return 0;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            if (!loaded) throw new InvalidOperationException("CefRuntime.Load must be called first.");
            if (IsInitialized) throw new InvalidOperationException("CEF runtime is already initialized.");
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            application?.OnBeforeCommandLineProcessing(string.Empty, CefCommandLine.Parse(args.Args));
            IsInitialized = true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
            lock (whitelist) whitelist.Clear();
        }

        public static bool AddCrossOriginWhitelistEntry(string sourceOrigin, string targetProtocol, string targetDomain, bool allowTargetSubdomains)
        {
            if (string.IsNullOrEmpty(sourceOrigin) || string.IsNullOrEmpty(targetProtocol)) return false;
            lock (whitelist) whitelist.Add(Tuple.Create(sourceOrigin.TrimEnd('/'), targetProtocol, targetDomain ?? string.Empty, allowTargetSubdomains));
            return true;
        }

        public static bool ClearCrossOriginWhitelist()
        {
            lock (whitelist) whitelist.Clear();
            return true;
        }

        /// <summary>Stand-in only: whether a page of sourceOrigin may fetch targetUrl across origins by the whitelist.</summary>
        public static bool IsCrossOriginAllowed(string sourceOrigin, string targetUrl)
        {
            var target = new Uri(targetUrl);
            lock (whitelist)
            {
                return whitelist.Any(e => string.Equals(e.Item1, sourceOrigin.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                    && string.Equals(e.Item2, target.Scheme, StringComparison.OrdinalIgnoreCase)
                    && (string.Equals(e.Item3, target.Host, StringComparison.OrdinalIgnoreCase)
                        || e.Item4 && target.Host.EndsWith("." + e.Item3, StringComparison.OrdinalIgnoreCase)));
            }
        }
    }
}
