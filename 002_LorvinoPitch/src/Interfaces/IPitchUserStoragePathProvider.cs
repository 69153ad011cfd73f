/*
 * Adds the updater packages folder path to the common user storage paths.
 */
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchUserStoragePathProvider : IUserStoragePathProvider
    {
        string UpdaterPackagesFolderPath { get; }
    }
}
