/*
 * Finds the title of the package an update will switch to by opening its package file, a
 * ZipPackage, in the update package directory.
 */
using System.IO;
using NuGet;
using Squirrel;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.Update
{
    public static class PitchUpdateInfoExtensions
    {
        public static string GetFutureReleaseTitle(this PitchUpdateInfo updateInfo)
        {
            if (updateInfo == null)
            {
                return null;
            }
            // A missing or unreadable package gives null, the same as no update info.
            try
            {
                var futurePackagePath = Path.Combine(updateInfo.SquirrelUpdateInfo.PackageDirectory, updateInfo.FutureReleaseEntry.Filename);
                return new ZipPackage(futurePackagePath).Title;
            }
            catch
            {
            }
            return null;
        }
    }
}
