using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// A folder of the filter list; selecting it lists the synced presentations in the folder.
    /// </summary>
    public class LorvinoFilterViewModelFolder : LorvinoFilterViewModel
    {
        private string folderName;
        private bool isRenaming;

        public LorvinoFilterViewModelFolder(string fid, string folderName, bool isRenaming)
            : base(null, new LorvinoFilter { LorvinoListView = LorvinoListView.SyncedLorvinoList, Fid = fid })
        {
            this.isRenaming = isRenaming;
            FolderName = folderName;
        }

        public string Fid => Filter.Fid;

        public string FolderName
        {
            get => folderName;
            set
            {
                if (Set(ref folderName, value))
                {
                    var name = value;
                    Name = new I18nString(() => name);
                }
            }
        }

        /// <summary>
        /// True while the user edits the folder's name.
        /// </summary>
        public bool IsRenaming
        {
            get => isRenaming;
            set => Set(ref isRenaming, value);
        }
    }
}
