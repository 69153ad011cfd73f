// Small working replacement for Squirrel.Windows' ShortcutLocation (Squirrel is not served here): where shortcuts to the app are placed.
using System;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        StartMenu = 1 << 0,
        Desktop = 1 << 1,
        Startup = 1 << 2,
        AppRoot = 1 << 3
    }
}
