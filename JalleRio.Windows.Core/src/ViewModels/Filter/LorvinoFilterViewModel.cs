/*
 * Pairs a filter with the name it is listed under. The filter is fixed at construction, while
 * subclasses can replace the name through the protected setter, which raises a change notification
 * via Set.
 */
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// A fixed entry of the filter list.
    /// </summary>
    public class LorvinoFilterViewModel : ViewModelBase, ILorvinoFilterViewModel
    {
        private I18nString name;

        public LorvinoFilterViewModel(I18nString name, LorvinoFilter filter)
        {
            this.name = name;
            Filter = filter;
        }

        public I18nString Name
        {
            get => name;
            protected set => Set(ref name, value);
        }

        public LorvinoFilter Filter { get; }
    }
}
