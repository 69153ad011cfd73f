/*
 * Builds the application's main menu bar (File, Edit, Tools, Window, Help) and the commands and
 * key gestures it binds to. Three flags, set from Rx streams observed on the UI scheduler, feed
 * UpdateMenuItemAvailability: connection status, sync progress and whether a modal dialog is open.
 * That method recomputes each command's Enabled state. A culture change reruns UpdateMenu, which
 * rebuilds the gesture labels and the menu collection. Items and submenus created once in the
 * constructor are reused on each rebuild, so their command state survives the rebuild.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils.UI;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using CommandBase = JalleRio.Windows.Core.Models.CommandBase;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchMainMenuViewModel : ViewModelBase, IPitchMainMenuViewModel
    {
        /// <summary>
        /// Kept as fields so their Hidden and Enabled state carries across menu rebuilds, and so
        /// UpdateMenu can retranslate their text.
        /// </summary>
        private readonly SimpleDropDownItem newLorvinoMenuItem;
        private readonly SimpleDropDownItem syncLorvinoMenuItem;
        /// <summary>
        /// Created once by the provider and added to every rebuilt collection; both are disposed in
        /// Dispose.
        /// </summary>
        private readonly PitchOpenedLorvinoWindowsDropDownMenu windowMenu;
        private readonly PitchDropDownHelpMenu helpMenu;
        /// <summary>
        /// Last known values from the streams; UpdateMenuItemAvailability combines all three.
        /// </summary>
        private bool isOnline;
        private bool isSyncInProgress;
        private bool isModalDialogOpen;
        private readonly List<IDisposable> subscriptions;
        private readonly ITranslationManager translationManager;
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchUserAuthenticator pitchUserAuthenticator;
        private readonly SimpleCommand syncPrezisCommand;
        private readonly SimpleCommand logoutCommand;
        private readonly SimpleCommand searchCommand;
        private readonly SimpleCommand showSettingsCommand;
        private readonly SimpleCommand newLorvinoCommand;
        /// <summary>
        /// Recreated by UpdateMenu on each culture change so their display text uses the translated
        /// control key name.
        /// </summary>
        private System.Windows.Input.KeyGesture syncGesture;
        private System.Windows.Input.KeyGesture searchGesture;
        private System.Windows.Input.KeyGesture logoutGesture;
        private System.Windows.Input.KeyGesture exitGesture;
        private System.Windows.Input.KeyGesture newLorvinoGesture;
        private ReadOnlyObservableCollection<SimpleDropDownMenu> menuItems;

        public PitchMainMenuViewModel(
            ITranslationManager translationManager,
            ISyncManager syncManager,
            IConnectionHealthChecker connectionHealthChecker,
            ILocalizationManager localizationManager,
            INewLorvinoCreator newLorvinoCreator,
            IHomeViewModel homeViewModel, 
            ISearchTextProvider searchTextProvider, 
            IUriNavigator uriNavigator, 
            IDialogDisplayer dialogDisplayer,
            IStructuredLogging structuredLogging,
            IPitchDropDownMenuProvider pitchDropDownMenuProvider,
            ISchedulerHelper schedulerHelper,
            IPitchUserAuthenticator pitchUserAuthenticator,
            IProductCapabilities productCapabilities)
        {
            this.translationManager = translationManager;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
            this.pitchUserAuthenticator = pitchUserAuthenticator;
            // Sync first activates the default content view, then starts synchronization.
            syncPrezisCommand = new SimpleCommand(() =>
            {
                homeViewModel.ActivateDefaultContentViewModel();
                syncManager.PerformSynchronization();
            });
            logoutCommand =
                new SimpleCommand(homeViewModel.Logout);
            // Search likewise activates the default content view before focusing the search text.
            searchCommand =
                new SimpleCommand(() =>
                {
                    homeViewModel.ActivateDefaultContentViewModel();
                    searchTextProvider.FocusSearchText();
                });
            showSettingsCommand = new SimpleCommand(homeViewModel.ShowSettings);
            // The task from CreateNewLorvinoAsync is not awaited; the command returns once
            // creation has started.
            newLorvinoCommand = new SimpleCommand(() =>
            {
                newLorvinoCreator.CreateNewLorvinoAsync();
            });

            newLorvinoMenuItem = new SimpleDropDownItem(newLorvinoCommand);
            // Uses the property, which returns the syncPrezisCommand assigned above, so this
            // item's command is the one UpdateMenuItemAvailability enables and disables.
            syncLorvinoMenuItem = new SimpleDropDownItem(SyncPrezisCommand);
            
            windowMenu = pitchDropDownMenuProvider.CreateOpenLorvinoWindowsMenu(null, false);
            helpMenu = pitchDropDownMenuProvider.CreateHelpMenu(null);

            // Every stream is observed on the UI scheduler before its handler runs. The
            // creation-enabled stream also hides the New item, which then blocks the command. The
            // logout-wait stream disables logout while logging out.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(HandleConnectionStatusChanged),

                syncManager.SyncStatusChanged.ObserveOn(schedulerHelper.UIScheduler).Subscribe(HandleSyncStatusChanged),

                localizationManager.CultureChanged.ObserveOn(schedulerHelper.UIScheduler).Subscribe(HandleCultureChanged),

                dialogDisplayer.DialogRequested.ObserveOn(schedulerHelper.UIScheduler).Subscribe(_ => HandleDialogOpened()),
                dialogDisplayer.DialogClosed.ObserveOn(schedulerHelper.UIScheduler).Subscribe(_ => HandleDialogClosed()),
                
                productCapabilities.IsLorvinoCreationEnabledChanged.ObserveOn(schedulerHelper.UIScheduler).Subscribe(lorvinoCreationEnabled => { newLorvinoMenuItem.Hidden = !lorvinoCreationEnabled; UpdateMenuItemAvailability(); }),
                
                homeViewModel.OnPropertyChanges(x => x.IsWaitingForLogout).ObserveOn(schedulerHelper.UIScheduler).Subscribe(isLoggingOut => logoutCommand.Enabled = !isLoggingOut)
            };
            
            // Seeds the online flag; StatusChanged only reports later changes.
            isOnline = connectionHealthChecker.IsOnline;
            // UpdateMenu must run before availability, because it builds the menu.
            // newLorvinoMenuItem.Hidden is read by UpdateMenuItemAvailability.
            UpdateMenu();
            UpdateMenuItemAvailability();
        }

        /// <summary>
        /// Bound by the view. The setter skips the notification when the same instance is assigned
        /// again.
        /// </summary>
        public ReadOnlyObservableCollection<SimpleDropDownMenu> MenuItems
        {
            get => menuItems;
            set
            {
                if (menuItems == value)
                {
                    return;
                }

                menuItems = value;
                NotifyOfPropertyChange(() => MenuItems);
            }
        }

        public CommandBase SyncPrezisCommand => syncPrezisCommand;

        public CommandBase LogoutCommand => logoutCommand;

        public CommandBase SearchCommand => searchCommand;

        public CommandBase NewLorvinoCommand => newLorvinoCommand;

        public System.Windows.Input.KeyGesture SyncGesture => syncGesture;

        public System.Windows.Input.KeyGesture SearchGesture => searchGesture;

        public System.Windows.Input.KeyGesture LogoutGesture => logoutGesture;

        public System.Windows.Input.KeyGesture ExitGesture => exitGesture;

        public System.Windows.Input.KeyGesture NewLorvinoGesture => newLorvinoGesture;

        /// <summary>
        /// Releases the subscriptions first so no handler touches the menus as they are disposed.
        /// </summary>
        public void Dispose()
        {
            subscriptions.DisposeAll();
            subscriptions.Clear();
            windowMenu.Dispose();
            helpMenu.Dispose();
        }

        /// <summary>
        /// Looks up a resource key through the translation manager; every menu text and the control
        /// key label go through here.
        /// </summary>
        private string Translate(string text)
        {
            return translationManager.GetTranslation(text);
        }

        private void HandleConnectionStatusChanged(bool isOnline)
        {
            this.isOnline = isOnline;
            UpdateMenuItemAvailability();
        }

        private void HandleDialogOpened()
        {
            isModalDialogOpen = true;
            UpdateMenuItemAvailability();
        }

        private void HandleDialogClosed()
        {
            isModalDialogOpen = false;
            UpdateMenuItemAvailability();
        }

        private void HandleSyncStatusChanged(bool isSyncInProgress)
        {
            this.isSyncInProgress = isSyncInProgress;
            UpdateMenuItemAvailability();
        }

        /// <summary>
        /// Every item is blocked while a modal dialog is open. Creating needs a connection and the
        /// New item shown (the licence allows it); syncing needs a connection and no sync running.
        /// For example, online with a sync running and no dialog gives new enabled and sync disabled.
        /// </summary>
        private void UpdateMenuItemAvailability()
        {
            newLorvinoCommand.Enabled = isOnline && !isModalDialogOpen && !newLorvinoMenuItem.Hidden;
            // The sync item's command is syncPrezisCommand, so this also sets the state of
            // SyncPrezisCommand.
            syncLorvinoMenuItem.Command.Enabled = isOnline && !isSyncInProgress && !isModalDialogOpen;
            // The IsWaitingForLogout subscription also writes this flag. Each writer overwrites
            // the other, so the last event to arrive decides.
            logoutCommand.Enabled = !isModalDialogOpen;
            searchCommand.Enabled = !isModalDialogOpen;
            showSettingsCommand.Enabled = !isModalDialogOpen;
        }

        private void HandleCultureChanged(System.Globalization.CultureInfo e)
        {
            // Rebuilds gestures, texts and the whole menu collection in the new language.
            UpdateMenu();
        }
        /// <summary>
        /// The order matters: gestures are built first, because their DisplayString becomes the
        /// shortcut text of the items built after them. A new collection is then assigned, so
        /// bindings receive a fresh menu in every rebuild.
        /// </summary>
        private void UpdateMenu()
        {
            syncGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.R, System.Windows.Input.ModifierKeys.Control, $"{Translate("ControlKeyText")}+R");
            searchGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F, System.Windows.Input.ModifierKeys.Control, $"{Translate("ControlKeyText")}+F");
            // Sign-out needs Ctrl and Shift together; its label is built the same way, for example
            // "<translated control>+Shift+W".
            logoutGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.W, System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift, $"{Translate("ControlKeyText")}+Shift+W");
            // The Alt+F4 label is a literal and is not translated.
            exitGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F4, System.Windows.Input.ModifierKeys.Alt, "Alt+F4");
            newLorvinoGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.N, System.Windows.Input.ModifierKeys.Control, $"{Translate("ControlKeyText")}+N");
            // Reused items only have their text and shortcut refreshed, so their Hidden and
            // Enabled state is kept.
            newLorvinoMenuItem.Text = Translate("NewLorvinoMenuItem");
            newLorvinoMenuItem.ShortcutText = newLorvinoGesture.DisplayString;
            
            syncLorvinoMenuItem.Text = Translate("SyncPrezisMenuItem");
            syncLorvinoMenuItem.ShortcutText = syncGesture.DisplayString;
            
            var menus = new ObservableCollection<SimpleDropDownMenu>();

            // The items around the separators are rebuilt here, while the New and Sync items are
            // the shared instances.
            SimpleDropDownMenu fileMenu = new SimpleDropDownMenu(Translate("FileMenu"),
                newLorvinoMenuItem,
                new SeparatorItem(),
                syncLorvinoMenuItem,
                new SeparatorItem(),
                new SimpleDropDownItem(Translate("SignOutMenuItem"), LogoutCommand, logoutGesture.DisplayString),
                new SimpleDropDownItem(Translate("ExitMenuItem"),
                    () => { System.Windows.Application.Current.Shutdown(0); },
                    exitGesture.DisplayString));
            menus.Add(fileMenu);

            // Search and Settings use the same commands that UpdateMenuItemAvailability disables
            // while a dialog is open.
            SimpleDropDownMenu editMenu = new SimpleDropDownMenu(Translate("EditMenu"),
                new SimpleDropDownItem(Translate("SearchLorvino"), SearchCommand, searchGesture.DisplayString),
                new SeparatorItem(),
                new SimpleDropDownItem(Translate("SettingsMenuItem"), showSettingsCommand));

            menus.Add(editMenu);

            // The analytics item logs a main-menu click before trying to navigate to analytics.
            var toolsMenu = new SimpleDropDownMenu(Translate("ToolsMenu"),
                new SimpleDropDownItem(Translate("ViewAnalyticsMenuItem"), () =>
                {
                    structuredLogging.Log(JalleRio.Windows.Common.Logging.Models.LogFields.ActionLogFieldValues.UserActionClick,
                        JalleRio.Windows.Common.Logging.Models.LogFields.ObjectLogFieldValues.AnalyticsMenu,
                        JalleRio.Windows.Common.Logging.Models.LogFields.TriggerLogFieldValues.MenuActionMainMenu);

                    uriNavigator.TryNavigateToAnalytics();
                }));
            menus.Add(toolsMenu);
            
            // The shared window and help submenus go last, so they follow File, Edit and Tools.
            menus.Add(windowMenu);
            menus.Add(helpMenu);

            // A new instance each time, so the setter always raises the MenuItems notification.
            MenuItems = new ReadOnlyObservableCollection<SimpleDropDownMenu>(menus);
        }
    }
}
