/*
 * Reports whether Windows is major version 10 or higher at build 15063 or later, read once from
 * the registry's CurrentVersion key. It also reports the entry assembly's version in three parts.
 */
using System;
using System.Reflection;
using System.Security;
using JalleRio.Windows.Core.Interfaces.Platform;
using Microsoft.Win32;

namespace JalleRio.Windows.Desktop.Utils.Platform
{
    /// <summary>
    /// The Windows version comes from the registry, because a .NET Framework program without a
    /// compatibility manifest is told "6.2" by Windows 10.
    /// </summary>
    public class EnvironmentInfoProvider : IEnvironmentInfoProvider
    {
        /// <summary>
        /// Windows 10 Creators Update (version 1703).
        /// </summary>
        public const int CreatorsUpdateBuild = 15063;

        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Lazy defers the registry read until first use and then caches the answer for the
        /// instance's lifetime.
        /// </summary>
        private readonly Lazy<bool> isWindows10CreatorsOrHigher = new Lazy<bool>(ReadIsWindows10CreatorsOrHigher);

        public bool IsWindows10CreatorsOrHigher => isWindows10CreatorsOrHigher.Value;

        /// <summary>
        /// ToString(3) keeps major.minor.build; "0.0.0" is used when there is no entry assembly or
        /// version.
        /// </summary>
        public string AppVersion { get; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "0.0.0";

        private static bool ReadIsWindows10CreatorsOrHigher()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey))
                {
                    // The major version must be a DWORD of at least 10, and the build string must
                    // parse to at least 15063. For example, major 10 with build "19045" gives
                    // true, while a missing key or value or a non-numeric build gives false.
                    return key?.GetValue("CurrentMajorVersionNumber") is int major && major >= 10 &&
                           int.TryParse(key.GetValue("CurrentBuildNumber") as string, out var build) && build >= CreatorsUpdateBuild;
                }
            }
            catch (Exception e) when (e is SecurityException || e is UnauthorizedAccessException)
            {
                // Without read access, the check reports false instead of throwing.
                return false;
            }
        }
    }
}
