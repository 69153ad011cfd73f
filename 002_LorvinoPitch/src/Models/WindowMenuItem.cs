using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Models
{
    /// <summary>
    /// Model class, which creates the <see cref="IPitchEditorViewModel"/>' window sub menu items based on child windows.
    /// </summary>
    public class WindowMenuItem : SimpleDropDownItem
    {
        public WindowMenuItem(ILorvinoWindowManager lorvinoWindowManager, WindowId windowId, string windowTitle)
        {
            Text = windowTitle;
            // The window is looked up when clicked, so a closed child window makes the command do
            // nothing.
            Command = new SimpleCommand(() => lorvinoWindowManager.GetChildWindow(windowId)?.BringToFront());
        }
    }
}
