using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPresenterWindow : IChildWindow
    {
        /// <summary>
        /// Moves this window to the screen that the other window is not on.
        /// </summary>
        void SwitchScreen(IChildWindow otherWindow);
    }
}
