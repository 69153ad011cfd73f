using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A view model shown in its own window next to the main window.
    /// </summary>
    public interface IChildViewModel
    {
        WindowId WindowId { get; }

        /// <summary>
        /// Asks the view model's window to close; the view model may refuse (CanClose).
        /// </summary>
        void TryClose();
    }
}
