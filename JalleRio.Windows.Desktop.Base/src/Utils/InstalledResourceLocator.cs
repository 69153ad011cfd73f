using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Finds the resources installed with the program (next to its executable).
    /// </summary>
    public abstract class InstalledResourceLocator : IResourceLocator
    {
        protected readonly IUserStoragePathProvider userStoragePathProvider;

        protected InstalledResourceLocator(IUserStoragePathProvider userStoragePathProvider)
        {
            this.userStoragePathProvider = userStoragePathProvider;
        }

        /// <summary>
        /// The folder the program is installed in.
        /// </summary>
        public virtual string GetInstallFolder()
        {
            return AssemblyHelper.GetExecutingAssemblyDirectoryPath();
        }

        /// <summary>
        /// The folder of the editor's resources.
        /// </summary>
        protected virtual string GetBaseResourcesFolderPath()
        {
            return Path.Combine(GetInstallFolder(), "editor", "Resources");
        }
    }
}
