/*
 * Builds the localized Help drop-down menu, whose entries open support, help, training and account
 * pages, check for updates, or show the About screen. One command opens the settings view and
 * brings the main window to the front; it is shared by the About entry and the update item and
 * stays disabled while any dialog is open. Dialog events keep that enabled state current, and
 * culture changes rebuild the menu texts. Dispose must be called to end these subscriptions and to
 * dispose the update item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Utils.UI
{
    public class PitchDropDownHelpMenu : SimpleDropDownMenu, IDisposable
    {
        private readonly IDialogDisplayer dialogDisplayer;

        private readonly Func<string, string> textResolver;
        private readonly ISettingsViewModel settingsViewModel;
        private readonly IUriNavigator uriNavigator;

        private readonly SeparatorItem checkUpdatesSeparator;
        private readonly CheckForUpdatesMenuItem checkUpdatesMenuItem;

        /// <summary>
        /// The About entry uses this command, and the same instance is passed to
        /// CheckForUpdatesMenuItem, so its Enabled flag applies to both.
        /// </summary>
        private readonly SimpleCommand showSettingsCommand;
        private readonly List<IDisposable> subscriptions;

        public PitchDropDownHelpMenu(
            IHomeViewModel homeViewModel,
            ISettingsViewModel settingsViewModel,
            IUriNavigator uriNavigator,
            IDialogDisplayer dialogDisplayer,
            ILocalizationManager localizationManager,
            ILorvinoWindowManager lorvinoWindowManager,
            Func<string, string> textResolver,
            ISchedulerHelper schedulerHelper,
            IAutoUpdateManager autoUpdateManager
            )
        {
            this.settingsViewModel = settingsViewModel;
            this.uriNavigator = uriNavigator;
            this.dialogDisplayer = dialogDisplayer;
            this.textResolver = textResolver;

            showSettingsCommand = new SimpleCommand(
                () =>
                {
                    homeViewModel.ShowSettings();
                    lorvinoWindowManager.BringMainWindowToFront();
                });

            // The update separator and item are created once and reused on every CreateMenu call.
            // A culture-driven rebuild only changes their text and keeps their state.
            checkUpdatesSeparator = new SeparatorItem();

            checkUpdatesMenuItem = new CheckForUpdatesMenuItem(showSettingsCommand, settingsViewModel, dialogDisplayer, schedulerHelper, autoUpdateManager);

            // CreateMenu has to run before the initial enabled state is set. The subscriptions
            // below react only to later dialog events, so without this call the command would
            // start with its default state.
            CreateMenu();
            UpdateShowSettingsCommand();

            // Dialog events are moved to the UI scheduler before they change the command's state.
            // The culture subscription calls CreateMenu on the thread that raises the event.
            subscriptions = new List<IDisposable>
            {
                dialogDisplayer.DialogRequested.ObserveOn(schedulerHelper.UIScheduler).Subscribe(_ => OnDialogStatusChanged()),
                dialogDisplayer.DialogClosed.ObserveOn(schedulerHelper.UIScheduler).Subscribe(_ => OnDialogStatusChanged()),
                localizationManager.CultureChanged.Subscribe(_ => CreateMenu()),
            };
        }

        private void CreateMenu()
        {
            Text = ResolveText("HelpMenu");

            checkUpdatesMenuItem.Text = ResolveText("CheckForUpdatesMenuItem");

            // Each call replaces the whole item collection instead of editing it. The plain
            // entries are therefore recreated with freshly resolved text and new navigation
            // actions.
            NativeMenuItems = new ObservableCollection<SimpleDropDownItem>(new SimpleDropDownItem[]
            {
                new SimpleDropDownItem(ResolveText("SupportMenuItem"), () => uriNavigator.TryNavigateToPitchContactSupport(intl:true)),
                new SimpleDropDownItem(ResolveText("KnowledgeBaseMenuItem"), () => uriNavigator.TryNavigateToPitchForWindowsHelp(intl:true)),
                new SimpleDropDownItem(ResolveText("WorkShopAndTrainingMenuItem"), () => uriNavigator.TryNavigateToWorkshopAndTraining(intl:true)),
                new SeparatorItem(),
                new SimpleDropDownItem(ResolveText("YourAccountMenuItem"), () => uriNavigator.TryNavigateToSettings()),
                checkUpdatesSeparator,
                checkUpdatesMenuItem,
                new SeparatorItem(),
                new SimpleDropDownItem(ResolveText("AboutMenuItem"), showSettingsCommand),
            });
        }

        private void OnDialogStatusChanged()
        {
            UpdateShowSettingsCommand();
        }

        /// <summary>
        /// The command is enabled exactly when IsDialogOpened is false. Opening Settings on top of
        /// an existing dialog is therefore not possible from this menu.
        /// </summary>
        private void UpdateShowSettingsCommand()
        {
            showSettingsCommand.Enabled = !dialogDisplayer.IsDialogOpened;
        }

        private string ResolveText(string resourceKey)
        {
            return textResolver(resourceKey);
        }

        /// <summary>
        /// Disposes the event subscriptions first, so no dialog or culture callback can reach the
        /// update item after it has been disposed.
        /// </summary>
        public void Dispose()
        {
            subscriptions.DisposeAll();
            checkUpdatesMenuItem.Dispose();
        }
    }
}
