using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The list of presentation cards on the home screen.
    /// </summary>
    public interface ILorvinoListViewModel
    {
        /// <summary>
        /// Adds a card for the presentation at the start of the list and returns it.
        /// </summary>
        ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor lorvinoDescriptor);

        void RemoveLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);
    }
}
