/*
 * Extends the shared filter provider with a way to make a given item visible on the home screen.
 */
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils
{
    public class PitchLorvinoFilterProvider: LorvinoFilterProvider, IPitchLorvinoFilterProvider
    {
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;

        public PitchLorvinoFilterProvider(
            IHomeScreenStateProvider homeScreenStateProvider, 
            IFilterLoggingHelper filterLoggingHelper, 
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IAppDependentI18n appDependentI18n) :
            base(homeScreenStateProvider, filterLoggingHelper , appDependentI18n)
        {
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
        }

        public void ChangeFilterToShowLorvino(LorvinoDescriptor lorvinoDescriptor)
        {
            // The filter changes only when the descriptor filter reports the item hidden under the
            // current filter. If the item is already visible, the user's filter stays as it is;
            // otherwise the view switches to ShowSyncedPrezis without checking that the item shows
            // there.
            if (!lorvinoDescriptorFilter.IsLorvinoVisible(lorvinoDescriptor, CurrentFilter))
            {
                ShowSyncedPrezis();
            }
        }
    }
}
