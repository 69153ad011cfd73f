/*
 * Splits the inherited filter list into two selection slots: ownership filters, which are a
 * snapshot of PredefinedFilters taken at construction, and folders, which are any other selected
 * filter. Both slot setters write the single SelectedFilter, and its override raises change
 * notifications for both slot names, so a view bound to either stays in step. FilterSort puts
 * non-folder filters ahead of folder filters, and InsertFolder places new folders at the position
 * just past BaseFilters.
 */
using System.Collections.ObjectModel;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Filter;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchLorvinoFilterListViewModel : LorvinoFilterListViewModel, IPitchLorvinoFilterListViewModel
    {
        public PitchLorvinoFilterListViewModel(
            IFolderStore folderStore,
            IAppDependentI18n appDependentI18n,
            ILocalizationManager localizationManager,
            ILorvinoFilterListLoggingHelper logging,
            IDialogDisplayer dialogDisplayer,
            IConnectionHealthChecker connectionHealthChecker,
            IUserAuthenticator userAuthenticator,
            ISchedulerHelper schedulerHelper)
            : base(folderStore, appDependentI18n, localizationManager, logging, dialogDisplayer, connectionHealthChecker, userAuthenticator, schedulerHelper)
        {
            // The ObservableCollection copies PredefinedFilters once here, so items added to
            // PredefinedFilters later are not treated as ownership filters.
            LorvinoOwnershipFilters = new ReadOnlyObservableCollection<ILorvinoFilterViewModel>(new ObservableCollection<ILorvinoFilterViewModel>(PredefinedFilters));
        }

        public ReadOnlyObservableCollection<ILorvinoFilterViewModel> LorvinoOwnershipFilters { get; }

        public override ILorvinoFilterViewModel SelectedFilter
        {
            get
            {
                return base.SelectedFilter;
            }
            set
            {
                base.SelectedFilter = value;

                // Both derived properties depend on SelectedFilter; switching from an ownership
                // filter to a folder makes SelectedLorvinoOwnershipFilter null and SelectedFolder
                // non-null, so both names are raised.
                NotifyOfPropertyChange("SelectedLorvinoOwnershipFilter");
                NotifyOfPropertyChange("SelectedFolder");
            }
        }

        public ILorvinoFilterViewModel SelectedLorvinoOwnershipFilter
        {
            // Membership in the construction-time snapshot decides the slot; a folder or a null
            // selection yields null here.
            get { return SelectedFilter != null && LorvinoOwnershipFilters.Contains(SelectedFilter) ? SelectedFilter : null; }
            set { SelectedFilter = value; }
        }

        public ILorvinoFilterViewModel SelectedFolder
        {
            // This is the complement of SelectedLorvinoOwnershipFilter: any non-null selection
            // that is not in the snapshot counts as a folder.
            get { return SelectedFilter != null && !LorvinoOwnershipFilters.Contains(SelectedFilter) ? SelectedFilter : null; }
            set { SelectedFilter = value; }
        }

        /// <summary>
        /// A non-folder compared with a folder gives -1 and the reverse gives 1, so all non-folders
        /// sort first; two folders or two non-folders fall back to the base ordering.
        /// </summary>
        protected override int FilterSort(
            ILorvinoFilterViewModel f1,
            ILorvinoFilterViewModel f2)
        {
            var folder1 = f1 as LorvinoFilterViewModelFolder;
            var folder2 = f2 as LorvinoFilterViewModelFolder;

            if (folder1 == null && folder2 != null)
            {
                return -1;
            }

            if (folder1 != null && folder2 == null)
            {
                return 1;
            }

            return base.FilterSort(f1, f2);
        }

        protected override void InsertFolder(
            LorvinoFilterViewModelFolder folder)
        {
            // BaseFilters.Length is the insert position; with three base filters, the new folder
            // is inserted at position 3.
            Insert(BaseFilters.Length, folder);
        }
    }
}
