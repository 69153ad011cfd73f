using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The user's online folders.
    /// </summary>
    public interface IFolderStore
    {
        /// <summary>
        /// Puts the online presentation into the folder it was assigned to, if any.
        /// </summary>
        Task AddLorvinoToFolderIfAssignedAsync(LorvinoDescriptor lorvinoDescriptor, CancellationToken cancellationToken);

        /// <summary>
        /// Whether the presentation was created in or added to the folder.
        /// </summary>
        bool IsLorvinoInFolder(LorvinoDescriptor lorvinoDescriptor, string fid);

        /// <summary>
        /// The user's folders kept on this computer: the name by folder id.
        /// </summary>
        Task<IReadOnlyDictionary<string, string>> LoadFoldersAsync();

        /// <summary>
        /// Keeps a folder (a new one, or a new name) on this computer.
        /// </summary>
        Task SaveFolderAsync(string fid, string folderName);
    }
}
