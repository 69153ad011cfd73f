using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Where the signed-in user's data is kept on disk.
    /// </summary>
    public interface IUserStoragePathProvider
    {
        /// <summary>
        /// The root folder of all presentations.
        /// </summary>
        string LorvinoStorageRoot { get; }

        /// <summary>
        /// The folder holding one presentation's files.
        /// </summary>
        string GetLorvinoFilesRootPath(Lid lid);

        /// <summary>
        /// The signed-in user's content folder.
        /// </summary>
        string GetPrezisContentPath();

        TemporaryFile GetTemporaryFile();
    }
}
