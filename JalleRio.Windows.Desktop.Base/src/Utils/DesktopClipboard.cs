using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The Windows clipboard (used on the UI thread, as it must be).
    /// </summary>
    public class DesktopClipboard : IClipboard
    {
        public void SetText(string text)
        {
            Execute.OnUIThread(() => Clipboard.SetText(text ?? string.Empty));
        }
    }
}
