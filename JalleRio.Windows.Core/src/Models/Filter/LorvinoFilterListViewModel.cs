using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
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
    /// No selection means the synced presentations. Signing out removes the folders and the
    /// selection.
    /// </summary>
    public abstract class LorvinoFilterListViewModel : BindableCollection<ILorvinoFilterViewModel>, ILorvinoFilterListViewModel, IDisposable
    {
        private readonly IDisposable signOutSubscription;
        private ILorvinoFilterViewModel selectedFilter;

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
            PredefinedFilters = new ILorvinoFilterViewModel[]
            {
                new LorvinoFilterViewModel(appDependentI18n.I18n.AllPrezisFilter, new LorvinoFilter { LorvinoListView = LorvinoListView.SyncedLorvinoList }),
                new LorvinoFilterViewModel(appDependentI18n.I18n.MyPrezisFilter, new LorvinoFilter { LorvinoListView = LorvinoListView.MyOwnLorvinoList })
            };
            AddRange(BaseFilters);

            signOutSubscription = userAuthenticator.AuthenticationResultCachedStream
                .Where(result => result.AuthenticationEvent == AuthenticationEvent.UserLoggedOut)
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(_ => RemoveFolders());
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
                if (selectedFilter == value)
                {
                    return;
                }

                selectedFilter = value;
                NotifyOfPropertyChange(nameof(SelectedFilter));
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

        public void Dispose()
        {
            signOutSubscription.Dispose();
        }

        /// <summary>
        /// Orders two entries: the fixed filters in their order, before the folders, which go by
        /// name.
        /// </summary>
        protected virtual int FilterSort(ILorvinoFilterViewModel f1, ILorvinoFilterViewModel f2)
        {
            var index1 = Array.IndexOf(BaseFilters, f1);
            var index2 = Array.IndexOf(BaseFilters, f2);
            if (index1 >= 0 || index2 >= 0)
            {
                return (index1 < 0 ? int.MaxValue : index1).CompareTo(index2 < 0 ? int.MaxValue : index2);
            }

            return string.Compare(f1.Name?.Value, f2.Name?.Value, StringComparison.CurrentCultureIgnoreCase);
        }

        protected virtual void InsertFolder(LorvinoFilterViewModelFolder folder)
        {
            Add(folder);
            SortFilters();
        }

        private void SortFilters()
        {
            var sorted = this.ToList();
            sorted.Sort(FilterSort);
            for (var target = 0; target < sorted.Count; target++)
            {
                var current = IndexOf(sorted[target]);
                if (current != target)
                {
                    Move(current, target);
                }
            }
        }

        private void RemoveFolders()
        {
            if (SelectedFilter is LorvinoFilterViewModelFolder)
            {
                SelectedFilter = null;
            }

            RemoveRange(this.OfType<LorvinoFilterViewModelFolder>().ToList());
        }
    }
}
