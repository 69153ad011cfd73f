/*
 * Menu entry that starts creating a new item, with a translated header and the Control+N shortcut.
 * Its enabled state, mirrored into the command, follows reactive inputs: any dialog request
 * disables it at once. Each connection status change or dialog close enables it only when online
 * with no dialog open. Culture changes are tied to Header notifications so views re-read the
 * translation, and Dispose ends all subscriptions.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchNewLorvinoMenuItem : PitchMenuItem, IPitchNewLorvinoMenuItem
    {
        private const string MenuId = "new_lorvino";
        /// <summary>
        /// Position -1 sorts this entry before entries at 0 and above wherever Position orders
        /// items.
        /// </summary>
        private const double MenuPosition = -1;

        private readonly ITranslationManager translationManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly SimpleCommand command;
        private readonly List<IDisposable> subscriptions;

        public PitchNewLorvinoMenuItem(INewLorvinoCreator newLorvinoCreator, ITranslationManager translationManager,
            IConnectionHealthChecker connectionHealthChecker, IDialogDisplayer dialogDisplayer,
            ISchedulerHelper schedulerHelper, ILocalizationManager localizationManager) 
            : base(MenuId, MenuPosition, translationManager)
        {
            this.translationManager = translationManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.dialogDisplayer = dialogDisplayer;

            // Logs the menu selection, then starts creation without awaiting it, so the handler
            // returns at once.
            command = new SimpleCommand(() =>
            {
                newLorvinoCreator.LogSelectedFromMenu();
                newLorvinoCreator.CreateNewLorvinoAsync().Forget();
            });
            ModifierKey = ModifierKeys.Control;
            ShortcutKey = Key.N;

            subscriptions = new List<IDisposable>
            {
                dialogDisplayer.DialogRequested
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => UpdateAvailability(false)),
                connectionHealthChecker.StatusChanged.StartWith(connectionHealthChecker.IsOnline)
                    .CombineLatest(dialogDisplayer.DialogClosed.StartWithDefault(), (isOnline, _) => isOnline && !this.dialogDisplayer.IsDialogOpened)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(UpdateAvailability),
                localizationManager.CultureChanged
                    .NotifyPropertyChanges(this, () => Header)
            };
        }

        /// <summary>
        /// Keeps IsEnabled and the command's Enabled flag in step, so the shown state and the
        /// command agree.
        /// </summary>
        private void UpdateAvailability(bool isEnabled)
        {
            IsEnabled = isEnabled;
            command.Enabled = IsEnabled;
        }

        /// <summary>
        /// Read from the translation manager on every get, so the header follows the current
        /// culture and the base header field is unused.
        /// </summary>
        public override string Header
            => translationManager.GetTranslation("NewLorvinoMenuItem");

        public override ICommand Command => command;

        public void Dispose() => subscriptions.DisposeAll();
    }
}
