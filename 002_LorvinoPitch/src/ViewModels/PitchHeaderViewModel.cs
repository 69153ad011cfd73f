/*
 * A header view model that passes every dependency unchanged to the shared HeaderViewModel base.
 * Its one change is a display flag that keeps the in-folder label hidden in this product's header.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchHeaderViewModel : HeaderViewModel
    {
        public PitchHeaderViewModel(
            IAppDependentI18n appDependentI18n,
            ILorvinoStore lorvinoStore,
            IFilterLoggingHelper filterLoggingHelper,
            ISyncStatusViewModel syncStatusViewModel,
            IHomeScreenStateProvider homeScreenStateProvider,
            ILorvinoFilterProvider lorvinoFilterProvider,
            IProductCapabilities productCapabilities) : base(
            appDependentI18n,
            lorvinoStore,
            filterLoggingHelper,
            syncStatusViewModel,
            homeScreenStateProvider,
            lorvinoFilterProvider,
            productCapabilities)
        {
        }

        /// <summary>
        /// Constant false, whatever the store, filter or home screen state, so anything bound to
        /// this flag stays hidden.
        /// </summary>
        public override bool IsInFolderLabelVisible => false;
    }
}
