using System;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Runs the close flow of an editor window: waits for the pending save, and offers to go back
    /// or retry when the save does not finish.
    /// </summary>
    public interface IEditorClosingHandler
    {
        /// <summary>
        /// The editor whose closing is handled; the editor sets itself here.
        /// </summary>
        IEditorViewModel EditorViewModel { get; set; }

        /// <summary>
        /// How long closing waits for the editor's save to finish.
        /// </summary>
        TimeSpan TimeToWaitForSaving { get; }

        bool SaveNeeded { get; }

        void TriggerEditorSave();

        /// <summary>
        /// The editor window was asked to close with changes unsaved: saves them, then closes the
        /// window; when the save does not finish, the user goes back to the editor.
        /// </summary>
        void SaveBeforeClose();

        void GoBackToEditor();

        void RetrySave();
    }
}
