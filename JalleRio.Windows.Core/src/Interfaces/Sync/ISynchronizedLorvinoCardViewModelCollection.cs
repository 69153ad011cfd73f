using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// The ordered presentation cards of the home screen, changed from several threads; it also
    /// finds the card (status view model) of a presentation by its ids.
    /// </summary>
    public interface ISynchronizedLorvinoCardViewModelCollection : IObservableCollection<ILorvinoCardViewModel>,
        ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Lid>,
        ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Oid>,
        ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid>,
        ILorvinoStatusViewModelGetter<IPresentationStatusViewModel, Oid>
    {
        /// <summary>
        /// Adds the card at its place in the order; returns its index.
        /// </summary>
        int AddLorvinoCard(ILorvinoCardViewModel lorvinoCardViewModel);

        void InsertToBeginning(ILorvinoCardViewModel lorvinoCardViewModel);

        /// <summary>
        /// True when the first card is ordered before the second.
        /// </summary>
        bool IsFirstLeftFromSecond(ILorvinoCardViewModel first, ILorvinoCardViewModel second);

        /// <summary>
        /// Shows or hides the card as the current filter says.
        /// </summary>
        void UpdateLorvinoCardVisibility(ILorvinoCardViewModel lorvinoCardViewModel);
    }
}
