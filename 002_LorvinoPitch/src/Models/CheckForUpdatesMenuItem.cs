/*
 * Menu entry that checks for application updates. Its command stays enabled only while update
 * checks are allowed in settings and no dialog is open. The constructor wires two reactive
 * subscriptions, both applied on the UI scheduler, into one CompositeDisposable that Dispose tears
 * down. A click opens the settings view when an update is already installed. Otherwise it starts a
 * manual update from the menu bar without awaiting it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Models
{
    public class CheckForUpdatesMenuItem : SimpleDropDownItem, IDisposable
    {
        private readonly ISettingsViewModel settingsViewModel;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly ICommand showSettingsViewCommand;
        private readonly CompositeDisposable subscriptions;

        public CheckForUpdatesMenuItem(ICommand showSettingsViewCommand, ISettingsViewModel settingsViewModel, IDialogDisplayer dialogDisplayer, ISchedulerHelper schedulerHelper, IAutoUpdateManager autoUpdateManager)
        {
            this.settingsViewModel = settingsViewModel;
            this.dialogDisplayer = dialogDisplayer;
            this.autoUpdateManager = autoUpdateManager;
            this.showSettingsViewCommand = showSettingsViewCommand;

            Command = new JalleRio.Windows.Core.Models.SimpleCommand(CheckForUpdates);

            // A requested dialog disables the command at once, and the second stream re-enables
            // it. StartWith and StartWithDefault give each input an initial value, so
            // CombineLatest emits right away. Without them it would wait for a first settings
            // change and a first closed dialog.
            subscriptions = new CompositeDisposable
            {
                dialogDisplayer.DialogRequested
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => Command.Enabled = false),

                settingsViewModel.OnPropertyChanges(x => x.IsCheckForUpdatesEnabled)
                    .StartWith(settingsViewModel.IsCheckForUpdatesEnabled)
                    .CombineLatest(dialogDisplayer.DialogClosed.StartWithDefault(),
                        (updateEnabled, _) => updateEnabled && !dialogDisplayer.IsDialogOpened)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(commandEnabled => Command.Enabled = commandEnabled)
            };
        }

        /// <summary>
        /// The settings view model serves as the update status, so IsUpdateInstalled is read from
        /// it.
        /// </summary>
        public IApplicationUpdateStatus UpdateStatus => settingsViewModel;

        public void Dispose()
        {
            subscriptions.Dispose();
        }

        private void CheckForUpdates()
        {
            if (UpdateStatus.IsUpdateInstalled)
            {
                showSettingsViewCommand.Execute(null);
            }
            else
            {
                autoUpdateManager.StartManualUpdateProcessAsync(UpdateStartedFrom.MenuBar).Forget();
            }
        }
    }
}
