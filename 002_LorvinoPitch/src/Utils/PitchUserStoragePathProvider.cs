/*
 * Adds an updater packages folder path to the shared user storage path provider and places it one
 * level above the executing assembly's directory.
 */
namespace Lorvino.Pitch.Utils
{
    using System.IO;

    using Interfaces;
    using global::Lorvino.Pitch.Interfaces;

    using JalleRio.Windows.Common.Interfaces;
    using JalleRio.Windows.Common.Logging.Interfaces;
    using JalleRio.Windows.Desktop.Utils;

    public class PitchUserStoragePathProvider : UserStoragePathProvider, IPitchUserStoragePathProvider
    {
        public PitchUserStoragePathProvider(
            IPreferencesDataStorage preferencesDataStorage,
            IStorageIdentifierProvider storageIdentifierProvider,
            IFileManager fileManager,
            IRegistryStorage registryStorage,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper)
            : base(preferencesDataStorage, storageIdentifierProvider, fileManager, registryStorage, diagnosticsLoggingHelper)
        {
            // The base constructor has already run with the same dependencies by the time this
            // executes.
            var installFolderPath = AssemblyHelper.GetExecutingAssemblyDirectoryPath();

            // we have LorvinoPitch as install folder instead of the actual assembly pather.
            if (!string.IsNullOrEmpty((installFolderPath)))
            {
                // For example, an assembly in C:\Apps\LorvinoPitch\bin gives C:\Apps\LorvinoPitch
                // here, so packages goes to C:\Apps\LorvinoPitch\packages.
                installFolderPath = Path.GetDirectoryName(installFolderPath);
            }

            this.UpdaterPackagesFolderPath = Path.Combine(installFolderPath, "packages");
        }

        /// <summary>
        /// Set only in the constructor. It is virtual, so a subclass can supply a different path.
        /// </summary>
        public virtual string UpdaterPackagesFolderPath { get; }
    }
}
