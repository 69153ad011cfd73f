/*
 * Keeps the home sidebar's filter list in order, with the predefined filters first and the folders
 * after them, sorted by name. The constructor adds the predefined entries and subscribes to
 * authentication results on the UI scheduler. A sign-out removes every folder and clears a folder
 * selection; any other result loads the stored folders and adds those not yet listed. Adding,
 * renaming and loading folders all reorder the list in place through SortFilters and FilterSort,
 * and new or renamed folders are written to the folder store. Dispose ends the authentication
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Models.Filter
{
    /// <summary>
    /// The filter list of the home screen's sidebar: the fixed filters first, then the folders.
    /// No selection means the synced presentations. Signing in lists the folders kept on this
    /// computer; signing out removes the folders and the selection.
    /// </summary>
    public abstract class LorvinoFilterListViewModel : BindableCollection<ILorvinoFilterViewModel>, ILorvinoFilterListViewModel, IDisposable
    {
        private readonly IFolderStore folderStore;
        private readonly I18n i18n;
        private readonly IDisposable authenticationSubscription;
        private ILorvinoFilterViewModel selectedFilter;
        private bool isLoadingFolders;

        protected LorvinoFilterListViewModel(
            IFolderStore folderStore,
            IAppDependentI18n appDependentI18n,
            ILocalizationManager localizationManager,
            ILorvinoFilterListLoggingHelper logging,
            IDialogDisplayer dialogDisplayer,
            IConnectionHealthChecker connectionHealthChecker,
            IUserAuthenticator userAuthenticator,
            ISchedulerHelper schedulerHelper)
        {
            this.folderStore = folderStore;
            i18n = appDependentI18n.I18n;
            PredefinedFilters = new ILorvinoFilterViewModel[]
            {
                new LorvinoFilterViewModel(appDependentI18n.I18n.AllPrezisFilter, new LorvinoFilter { LorvinoListView = LorvinoListView.SyncedLorvinoList }),
                new LorvinoFilterViewModel(appDependentI18n.I18n.MyLorvinosFilter, new LorvinoFilter { LorvinoListView = LorvinoListView.MyOwnLorvinoList })
            };
            AddRange(BaseFilters);

            // Observed on the UI scheduler, so the collection and the selection are changed only
            // on that scheduler.
            authenticationSubscription = userAuthenticator.AuthenticationResultCachedStream
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(result =>
                {
                    if (result.AuthenticationEvent == AuthenticationEvent.UserLoggedOut)
                    {
                        RemoveFolders();
                    }
                    else
                    {
                        // Started without being awaited. Any result other than a sign-out reloads
                        // the stored folders, and the duplicate check below keeps a repeated
                        // sign-in from listing a folder twice.
                        AddStoredFoldersAsync().Forget();
                    }
                });
        }

        /// <summary>
        /// The ownership filters.
        /// </summary>
        public ILorvinoFilterViewModel[] PredefinedFilters { get; }

        public virtual ILorvinoFilterViewModel SelectedFilter
        {
            get => selectedFilter;
            set
            {
                // Interfaces cannot overload ==, so this is a reference comparison. Assigning the
                // same entry again raises no change notification.
                if (selectedFilter == value)
                {
                    return;
                }

                selectedFilter = value;
                NotifyOfPropertyChange(nameof(SelectedFilter));
            }
        }

        /// <summary>
        /// True while the folders kept on this computer are being listed after sign-in.
        /// </summary>
        public bool IsLoadingFolders
        {
            get => isLoadingFolders;
            private set
            {
                isLoadingFolders = value;
                NotifyOfPropertyChange(nameof(IsLoadingFolders));
            }
        }

        /// <summary>
        /// The entries above the folders.
        /// </summary>
        protected ILorvinoFilterViewModel[] BaseFilters => PredefinedFilters;

        /// <summary>
        /// Adds a folder; <paramref name="isRenaming"/> opens it for naming at once.
        /// </summary>
        public LorvinoFilterViewModelFolder AddFolder(string fid, string folderName, bool isRenaming)
        {
            var folder = new LorvinoFilterViewModelFolder(fid, folderName, isRenaming);
            InsertFolder(folder);
            return folder;
        }

        /// <summary>
        /// The sidebar's new-folder action: the folder is added in rename mode and kept on this
        /// computer.
        /// </summary>
        public void NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens. The folder is stored right away
            // under the default name, and CompleteRenamingAsync stores it again under the name the
            // user gives.
            var folder = AddFolder(Guid.NewGuid().ToString("N"), i18n.NewFolderName, true);
            folderStore.SaveFolderAsync(folder.Fid, folder.FolderName).Forget();
        }

        /// <summary>
        /// Ends the naming of a folder, puts the folders back in order and keeps the name.
        /// </summary>
        public Task CompleteRenamingAsync(LorvinoFilterViewModelFolder folder, string folderName)
        {
            // A null or whitespace-only name keeps the folder's current name; otherwise
            // surrounding blanks are trimmed, e.g. "  Work " becomes "Work".
            if (!string.IsNullOrWhiteSpace(folderName))
            {
                folder.FolderName = folderName.Trim();
            }

            folder.IsRenaming = false;
            // A changed name can change the folder's place among the folders.
            SortFilters();
            // The save task is returned so the caller can await it.
            return folderStore.SaveFolderAsync(folder.Fid, folder.FolderName);
        }

        public void Dispose()
        {
            authenticationSubscription.Dispose();
        }

        /// <summary>
        /// Orders two entries: the fixed filters in their order, before the folders, which go by
        /// name.
        /// </summary>
        protected virtual int FilterSort(ILorvinoFilterViewModel f1, ILorvinoFilterViewModel f2)
        {
            var index1 = Array.IndexOf(BaseFilters, f1);
            var index2 = Array.IndexOf(BaseFilters, f2);
            // If either entry is predefined, each entry is ranked by its index, and a folder
            // counts as int.MaxValue. For example, the second predefined filter (1) against a
            // folder (MaxValue) gives -1, so the folder goes after it.
            if (index1 >= 0 || index2 >= 0)
            {
                return (index1 < 0 ? int.MaxValue : index1).CompareTo(index2 < 0 ? int.MaxValue : index2);
            }

            // Both entries are folders, so they are compared by name, ignoring case under the
            // current culture. A null name sorts before any other name.
            return string.Compare(f1.Name?.Value, f2.Name?.Value, StringComparison.CurrentCultureIgnoreCase);
        }

        protected virtual void InsertFolder(LorvinoFilterViewModelFolder folder)
        {
            Add(folder);
            SortFilters();
        }

        private void SortFilters()
        {
            // The sorted order is built on a copy, then applied to the collection with Move calls,
            // so the entries stay in the collection throughout.
            var sorted = this.ToList();
            sorted.Sort(FilterSort);
            for (var target = 0; target < sorted.Count; target++)
            {
                // Positions before target already hold their sorted entries, so the entry wanted
                // here is found at target or after it.
                var current = IndexOf(sorted[target]);
                if (current != target)
                {
                    Move(current, target);
                }
            }
        }

        private async Task AddStoredFoldersAsync()
        {
            // The finally block resets the flag even when loading fails.
            IsLoadingFolders = true;
            try
            {
                // Each entry's Key is a folder id and its Value is the folder name.
                foreach (var folder in await folderStore.LoadFoldersAsync())
                {
                    if (!this.OfType<LorvinoFilterViewModelFolder>().Any(listed => listed.Fid == folder.Key))
                    {
                        AddFolder(folder.Key, folder.Value, false);
                    }
                }

                SortFilters();
            }
            finally
            {
                IsLoadingFolders = false;
            }
        }

        private void RemoveFolders()
        {
            // The selection is cleared before the folders go, so it never points at a removed
            // folder, and no selection means the synced presentations.
            if (SelectedFilter is LorvinoFilterViewModelFolder)
            {
                SelectedFilter = null;
            }

            // A snapshot is taken because RemoveRange changes the collection being enumerated.
            RemoveRange(this.OfType<LorvinoFilterViewModelFolder>().ToList());
        }
    }
}
