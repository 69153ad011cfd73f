using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Opens, restores and closes the program's windows.
    /// </summary>
    public interface IViewManager
    {
        void RestoreLorvinoEditorWindow(WindowId windowId);

        void CloseAllNonMainWindows();

        /// <summary>
        /// The editor open for the presentation; null when it has none.
        /// </summary>
        IEditorViewModel GetOpenedEditor(Lid lid);

        /// <summary>
        /// Opens a new editor window for the presentation and returns its view model.
        /// </summary>
        IEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode);

        /// <summary>
        /// Asks where to save a file; null when the user cancelled.
        /// </summary>
        string PromptUserFileSaveSelection(WindowId parentWindowId, string fileExtensionFilter, string defaultFileName);
    }
}
