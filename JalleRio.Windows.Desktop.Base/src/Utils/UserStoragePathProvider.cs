using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Keeps the program's data under %LOCALAPPDATA%\&lt;RootFolderName&gt;: each signed-in user's
    /// presentations in a folder named after the user id, one folder per presentation, and
    /// temporary files in "Temp".
    /// </summary>
    public abstract class UserStoragePathProvider : IUserStoragePathProvider
    {
        private const string TemporaryFolderName = "Temp";

        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IStorageIdentifierProvider storageIdentifierProvider;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;

        protected UserStoragePathProvider(IPreferencesDataStorage preferencesDataStorage,
            IStorageIdentifierProvider storageIdentifierProvider, IFileManager fileManager,
            IRegistryStorage registryStorage, IDiagnosticsLoggingHelper diagnosticsLoggingHelper)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.storageIdentifierProvider = storageIdentifierProvider;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
        }

        public virtual string LorvinoStorageRoot =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                storageIdentifierProvider.RootFolderName);

        /// <summary>
        /// The signed-in user's folder; created when missing. Throws when nobody is signed in.
        /// </summary>
        public virtual string GetPrezisContentPath()
        {
            var userId = preferencesDataStorage.UserAccount?.UserId?.Value;
            if (string.IsNullOrEmpty(userId))
            {
                throw new InvalidOperationException("No user is signed in, so there is no content folder.");
            }

            return EnsureFolder(Path.Combine(LorvinoStorageRoot, userId));
        }

        public virtual string GetLorvinoFilesRootPath(Lid lid)
        {
            return Path.Combine(GetPrezisContentPath(), lid.Value);
        }

        /// <summary>
        /// A new, not yet existing file in the temporary folder.
        /// </summary>
        public virtual TemporaryFile GetTemporaryFile()
        {
            var folder = EnsureFolder(Path.Combine(LorvinoStorageRoot, TemporaryFolderName));
            return new TemporaryFile(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp"));
        }

        private string EnsureFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                diagnosticsLoggingHelper.LogException(e);
            }

            return path;
        }
    }
}
