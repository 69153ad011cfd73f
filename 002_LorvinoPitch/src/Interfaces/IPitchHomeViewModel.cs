/*
 * Home screen view model combining upload blocking, synced and local count display and filtering,
 * plus showing and hiding a card's details.
 */
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchHomeViewModel : IHomeViewModel, IUploadBlocked, ISyncedLorvinoCountDisplayer, ILocalLorvinoCountDisplayer, IFilterViewModel
    {
        void ShowDetails(ILorvinoCardViewModel lorvinoCardViewModel);
        void HideDetails();
    }
}
