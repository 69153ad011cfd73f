using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Brings an existing window to the front; the suppression exists because of member naming.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface INativeFeatureHelper
    {
        /// <summary>
        /// This method is similar to Show() in the non-Pitch. It will bring
        /// the window to the foreground if it's exists but not focused.
        /// </summary>
        /// <param name="window">The window need to be activated</param>
        void ActivateWindowOnTaskbar(Window window);
    }
}
