using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The editor window of one presentation.
    /// </summary>
    public interface ILorvinoWindow : IChildWindow
    {
        IEditorViewModel EditorViewModel { get; }

        void ShowInFullScreen();

        void ExitFullScreen();

        /// <summary>
        /// Moves the window to another screen than the main window's, when there is one.
        /// </summary>
        void MoveToSecondaryScreenIfNeeded();
    }
}
