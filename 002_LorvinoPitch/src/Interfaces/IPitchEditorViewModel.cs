using System;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Editor view model; it also takes PDF export progress and Bluetooth clicker navigation.
    /// </summary>
    public interface IPitchEditorViewModel : IEditorViewModel, IPitchPdfExportProgressReporter, ILorvinoBluetoothNavigator
    {
        IPresenterViewModel PresenterViewModel { get; }

        IObservable<System.Reactive.Unit> FocusRequested { get; }

        TopMenu TopMenu { get; }

        string Title { get; }

        /// <summary>
        /// Shortcuts the native shell forwards to the embedded browser.
        /// </summary>
        IObservable<string> ShortcutsToSendToBrowserStream { get; }

        /// <summary>
        /// Replaces the top menu with the menus sent by the editor.
        /// </summary>
        void UpdateTopMenu(DropDownMenu[] menus);

        /// <summary>
        /// Handles a menu item click, looked up by its id.
        /// </summary>
        System.Threading.Tasks.Task HandleMenuItemClickAsync(string id);

        void Focus();

        /// <summary>
        /// Returns the display text of the shortcut for the given key.
        /// </summary>
        string GetShortcutText(string key);

        /// <summary>
        /// This method is intended to be used to hide loading screen when there is no HomeViewModel.
        /// </summary>
        void HideLoadingScreen();

        void HandleSendKeyPressToBrowser(string shortcut);

        /// <summary>
        /// Retries saving the lorvino if it was saved before webview reload.
        /// </summary>
        void RetrySaveBeforeReload();
    }
}
