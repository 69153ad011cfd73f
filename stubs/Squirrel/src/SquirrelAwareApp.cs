// Small working replacement for Squirrel.Windows' SquirrelAwareApp (Squirrel is not served here): runs the handler of a --squirrel-* argument and exits.
using System;
using System.Linq;
using NuGet;

namespace Squirrel
{
    public static class SquirrelAwareApp
    {
        /// <summary>
        /// "--squirrel-firstrun" calls onFirstRun and returns. "--squirrel-install|updated|obsolete|uninstall x.y.z" calls its handler
        /// with the version and ends the process (0, or -1 when the handler threw).
        /// </summary>
        public static void HandleEvents(Action<Version> onInitialInstall = null, Action<Version> onAppUpdate = null,
            Action<Version> onAppObsoleted = null, Action<Version> onAppUninstall = null, Action onFirstRun = null)
        {
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length == 0) return;
            if (args[0] == "--squirrel-firstrun")
            {
                onFirstRun?.Invoke();
                return;
            }
            if (args.Length != 2) return;

            Action<Version> handler;
            switch (args[0])
            {
                case "--squirrel-install": handler = onInitialInstall; break;
                case "--squirrel-updated": handler = onAppUpdate; break;
                case "--squirrel-obsolete": handler = onAppObsoleted; break;
                case "--squirrel-uninstall": handler = onAppUninstall; break;
                default: return;
            }

            var exitCode = 0;
            try
            {
                handler?.Invoke(SemanticVersion.Parse(args[1]).Version);
            }
            catch (Exception)
            {
                exitCode = -1;
            }
            Environment.Exit(exitCode);
        }
    }
}
