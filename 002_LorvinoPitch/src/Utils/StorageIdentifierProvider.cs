/*
 * Supplies the fixed root folder name LorvinoPitch as the storage identifier.
 */
namespace Lorvino.Pitch.Utils
{
    using JalleRio.Windows.Common.Interfaces;

    public class StorageIdentifierProvider : IStorageIdentifierProvider
    {
        public string RootFolderName => "LorvinoPitch";
    }
}
