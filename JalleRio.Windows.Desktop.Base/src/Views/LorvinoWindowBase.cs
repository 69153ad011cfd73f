using System.Linq;
using System.Windows;
using System.Windows.Forms;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.UI;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The editor window of one presentation; its content is the editor view.
    /// </summary>
    public abstract class LorvinoWindowBase : BrowserContainerWindow, ILorvinoWindow
    {
        protected LorvinoWindowBase(IChildViewModel lorvinoViewModel)
        {
            Id = lorvinoViewModel.WindowId;
            EditorViewModel = lorvinoViewModel as IEditorViewModel;
        }

        public WindowId Id { get; }

        public Window Window => this;

        public IEditorViewModel EditorViewModel { get; }

        /// <summary>
        /// With more than one monitor, moves the window off the primary monitor (which the
        /// presenter view takes) onto the first other one.
        /// </summary>
        public void MoveToSecondaryScreenIfNeeded()
        {
            var primaryScreen = ScreenHelper.GetPrimaryScreen();
            var secondaryScreen = Screen.AllScreens.FirstOrDefault(screen => !screen.Primary);
            if (secondaryScreen == null || !Equals(ScreenHelper.GetScreen(this), primaryScreen))
            {
                return;
            }

            ScreenHelper.MoveTo(this, secondaryScreen);
        }
    }
}
