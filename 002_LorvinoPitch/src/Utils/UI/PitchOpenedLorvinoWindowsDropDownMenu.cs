/*
 * Keeps a stacked Window menu that lists the open child windows, adding an entry when a window
 * opens and removing it when the window closes. Inside the editor, a dashboard entry and a
 * separator sit ahead of the window titles. Outside it, a disabled placeholder is used when no
 * windows are open. Windows already open at construction are listed right away, and later ones
 * arrive through window-manager events until Dispose ends the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Utils.UI
{
    public class PitchOpenedLorvinoWindowsDropDownMenu : StackedDropdownMenu, IDisposable
    {
        private readonly ILorvinoWindowManager lorvinoWindowManager;
        private readonly IFilterViewModel filterViewModel;
        private readonly Func<string, string> textResolver;

        private readonly List<IDisposable> subscriptions;

        /// <summary>
        /// A disabled item that cannot be clicked, used only as the text shown for an empty list.
        /// </summary>
        private readonly SimpleDropDownItem windowMenuPlaceHolder;
        private readonly SimpleDropDownItem lorvinoDashboardMenuItem;

        private readonly List<SimpleDropDownItem> additionalMenuItemsAlongLorvinoTitles;

        public PitchOpenedLorvinoWindowsDropDownMenu(
            ILocalizationManager localizationManager,
            ILorvinoWindowManager lorvinoWindowManager,
            IFilterViewModel filterViewModel,
            Func<string, string> textResolver,
            bool isInsideTheEditor = false)
        {
            this.lorvinoWindowManager = lorvinoWindowManager;
            this.filterViewModel = filterViewModel;
            this.textResolver = textResolver;

            windowMenuPlaceHolder = new SimpleDropDownItem
            {
                Disabled = true,
            };

            // Inside the editor no placeholder is set. The dashboard entry there keeps the menu
            // from ever being empty.
            EmptyMenuPlaceHolder = isInsideTheEditor ? null : windowMenuPlaceHolder;

            // The dashboard item is always created, but it is added to the menu only in the editor
            // layout.
            lorvinoDashboardMenuItem = new SimpleDropDownItem(GetShowDashboardAction())
            {
                Disabled = false
            };

            // Holds the fixed items placed before the window entries. Its Count, 2 inside the
            // editor and 0 outside, is the position given to Push for every window entry.
            additionalMenuItemsAlongLorvinoTitles = isInsideTheEditor ? new List<SimpleDropDownItem>
            {
                lorvinoDashboardMenuItem, new SeparatorItem()
            } : new List<SimpleDropDownItem>();

            foreach (var menuItem in additionalMenuItemsAlongLorvinoTitles)
            {
                NativeMenuItems.Add(menuItem);
            }

            // Windows opened before this menu existed would otherwise never appear, because the
            // subscriptions below report only later openings.
            foreach (var windowId in lorvinoWindowManager.OpenedWindowIds)
            {
                HandleWindowOpened(windowId);
            }

            SetTexts();

            subscriptions = new List<IDisposable>
            {
                lorvinoWindowManager.ChildWindowOpened.Subscribe(HandleWindowOpened),
                lorvinoWindowManager.ChildWindowClosed.Subscribe(HandleEditorClosed),
                localizationManager.CultureChanged.Subscribe(_ => SetTexts())
            };
        }

        private Action GetShowDashboardAction()
        {
            // The wrapped action is run through Caliburn.Micro's Execute.OnUIThread. It therefore
            // switches the filter view and raises the main window on the UI thread, whichever
            // thread invokes it.
            return () => Execute.OnUIThread(() =>
                                                {
                                                    filterViewModel.ShowSyncedPrezis();
                                                    lorvinoWindowManager.BringMainWindowToFront();
                                                }
            );
        }

        private void SetTexts()
        {
            windowMenuPlaceHolder.Text = textResolver("WindowMenuPlaceHolder");
            Text = textResolver("WindowMenu");

            if (lorvinoDashboardMenuItem != null)
            {
                lorvinoDashboardMenuItem.Text = textResolver("LorvinoDashboardMenuText");
            }
        }

        /// <summary>
        /// Reads the child window's title once and pushes a WindowMenuItem keyed by id.Value,
        /// placed after the fixed items.
        /// </summary>
        private void HandleWindowOpened(WindowId id)
        {
            var childWindow = lorvinoWindowManager.GetChildWindow(id);
            var title = childWindow.Title;

            var menuItem = new WindowMenuItem(lorvinoWindowManager, id, title);
            Push(id.Value, menuItem, additionalMenuItemsAlongLorvinoTitles.Count);
        }

        /// <summary>
        /// Removal uses the same id.Value key as Push, so a close event removes exactly the entry
        /// that was added for that window.
        /// </summary>
        private void HandleEditorClosed(WindowId id)
        {
            Remove(id.Value);
        }

        public void Dispose()
        {
            subscriptions.DisposeAll();
            // The list is cleared after its subscriptions are disposed, so a second Dispose finds
            // nothing left to dispose.
            subscriptions.Clear();
        }
    }
}
