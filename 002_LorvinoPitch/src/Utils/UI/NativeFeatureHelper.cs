using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Desktop.Utils.UI;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Utils.UI
{
    public class NativeFeatureHelper : INativeFeatureHelper
    {
        /// <summary>
        /// Restores the window if minimized and brings it to the front, on the UI thread; a null
        /// window is ignored.
        /// </summary>
        public void ActivateWindowOnTaskbar(Window window)
        {
            if (window == null)
            {
                return;
            }

            Execute.OnUIThread(window.RestoreAndActivate);
        }
    }
}
