using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// The downloaded fonts are kept for all users of the program in "Fonts" under its storage
    /// root, where the program may write.
    /// </summary>
    public class LocalResourceManager : ILocalResourceManager
    {
        public const string FontsFolderName = "Fonts";

        private readonly IUserStoragePathProvider userStoragePathProvider;

        public LocalResourceManager(IUserStoragePathProvider userStoragePathProvider)
        {
            this.userStoragePathProvider = userStoragePathProvider;
        }

        public string GetFontsFolderPath()
        {
            var path = Path.Combine(userStoragePathProvider.LorvinoStorageRoot, FontsFolderName);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
