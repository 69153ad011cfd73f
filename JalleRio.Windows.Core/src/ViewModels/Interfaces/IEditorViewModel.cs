using System;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// One presentation's editing session. The JavaScript editor subscribes to it and runs every
    /// <see cref="JavascriptCall"/> passed to <see cref="OnNext"/>.
    /// </summary>
    public interface IEditorViewModel : IChildViewModel, IScreen, IObservable<JavascriptCall>, IDisposable
    {
        LorvinoDescriptor LorvinoDescriptor { get; set; }

        LorvinoOpeningMode OpeningMode { get; set; }

        EditorDisplayState EditorDisplayState { get; set; }

        /// <summary>
        /// The display state this editor shows while a presentation loads.
        /// </summary>
        EditorDisplayState LorvinoLoadingDisplayState { get; }

        bool IsStartedInPresentMode { get; }

        string BrowserUrl { get; set; }

        IDialogStackViewModel DialogStackViewModel { get; }

        bool IsAnyDialogVisible { get; }

        /// <summary>
        /// Sends a call to the JavaScript editor.
        /// </summary>
        void OnNext(JavascriptCall javascriptCall);

        /// <summary>
        /// Shows the presentation with the loading display unless the editor is closing.
        /// </summary>
        void ShowLorvinoWithLoadingIfNotInClosingState();

        /// <summary>
        /// Reloads the editor page from its current URL.
        /// </summary>
        void ReloadEditor();

        /// <summary>
        /// Closes the editor without waiting for a save.
        /// </summary>
        void CloseAnyway();

        /// <summary>
        /// Drops the cached thumbnail of the presentation so the latest one is loaded.
        /// </summary>
        void UseLatestThumbnail();

        /// <summary>
        /// Follows the sync events of the presentation and hands them to <see cref="HandleSyncResults"/>.
        /// </summary>
        void SubscribeToLorvinoDescriptorForUploadStatus();

        void HandleSyncResults(SyncEvent syncEvent, Action actionToDoAfterSucceeded = null);
    }
}
