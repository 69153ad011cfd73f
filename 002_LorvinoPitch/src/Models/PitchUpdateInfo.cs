/*
 * Update details built from a Squirrel UpdateInfo. The class keeps that info and the release
 * entries to download, and forwards its releases to apply and its future release entry.
 */
using Squirrel;
using System;
using System.Collections.Generic;

namespace Lorvino.Pitch.Models
{
    public class PitchUpdateInfo : JalleRio.Windows.Desktop.Utils.Update.UpdateInfo
    {
        public PitchUpdateInfo(Version installedVersion, Squirrel.UpdateInfo updateInfo, IEnumerable<ReleaseEntry> releaseEntriesToDownload)
        {
            SquirrelUpdateInfo = updateInfo;
            ReleaseEntriesToDownload = releaseEntriesToDownload;

            InstalledVersion = installedVersion;
            var futureEntryVersion = updateInfo.FutureReleaseEntry.Version.Version;
            UpdateVersion = new Version(futureEntryVersion.Major, futureEntryVersion.Minor, futureEntryVersion.Build);
        }

        public Squirrel.UpdateInfo SquirrelUpdateInfo { get; }

        public IEnumerable<ReleaseEntry> ReleaseEntriesToDownload { get; }

        public virtual IEnumerable<IReleaseEntry> ReleasesToApply => SquirrelUpdateInfo.ReleasesToApply;

        public virtual IReleaseEntry FutureReleaseEntry => SquirrelUpdateInfo.FutureReleaseEntry;
    }
}
