// Small working replacement for Squirrel.Windows' UpdateInfo (Squirrel is not served here): what is installed and which releases would bring it up to date.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Squirrel
{
    public class UpdateInfo
    {
        protected UpdateInfo(ReleaseEntry currentlyInstalledVersion, IEnumerable<ReleaseEntry> releasesToApply, string packageDirectory)
        {
            CurrentlyInstalledVersion = currentlyInstalledVersion;
            ReleasesToApply = (releasesToApply ?? Enumerable.Empty<ReleaseEntry>()).ToList();
            FutureReleaseEntry = ReleasesToApply.Count > 0 ? ReleasesToApply.OrderBy(x => x.Version).Last() : CurrentlyInstalledVersion;
            PackageDirectory = packageDirectory;
        }

        public ReleaseEntry CurrentlyInstalledVersion { get; }

        public ReleaseEntry FutureReleaseEntry { get; }

        public List<ReleaseEntry> ReleasesToApply { get; }

        public string PackageDirectory { get; }

        /// <summary>
        /// The newest full release is applied when it is newer than the installed one (or nothing is installed).
        /// Delta packages are never chosen: this replacement applies full packages only.
        /// </summary>
        public static UpdateInfo Create(ReleaseEntry currentVersion, IEnumerable<ReleaseEntry> availableReleases, string packageDirectory)
        {
            var latestFull = availableReleases.Where(x => !x.IsDelta).OrderBy(x => x.Version).LastOrDefault();
            if (latestFull == null) throw new Exception("There should always be at least one full release");
            if (currentVersion == null) return new UpdateInfo(null, new[] { latestFull }, packageDirectory);
            return latestFull.Version > currentVersion.Version
                ? new UpdateInfo(currentVersion, new[] { latestFull }, packageDirectory)
                : new UpdateInfo(currentVersion, Enumerable.Empty<ReleaseEntry>(), packageDirectory);
        }
    }
}
