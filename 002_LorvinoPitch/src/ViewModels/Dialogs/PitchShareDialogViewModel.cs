/*
 * Backs a share dialog that hosts a collaborator list. InitializeShareDialog stores the descriptor
 * and target window, keeps InitializingSharingDialog true while the list loads, then logs whether
 * loading succeeded. Two subscriptions made in the constructor do separate jobs: one ties
 * connection status to IsOffline, and the other ends the dialog with PermissionsChanged when the
 * current user is removed. Dispose releases both subscriptions and the list view model. Title and
 * ParentWindowId read LorvinoDescriptor, so it must be set before either is used.
 */
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Base.Models.LogFields.Mappers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchShareDialogViewModel : DialogViewModelBase<ShareDialogResult, ShareDialogUserAction>, IPitchShareDialogViewModel
    {
        private bool showInEditorWindow;
        private bool initializingSharingDialog;

        private readonly IShareLoggingHelper shareLoggingHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IStructuredLogging structuredLogging;

        /// <summary>
        /// These subscriptions are owned by this dialog and released in Dispose.
        /// </summary>
        private readonly List<IDisposable> subscriptions;

        public PitchShareDialogViewModel(ILocalizationManager localizationManager,
                                         IConnectionHealthChecker connectionHealthChecker,
                                         ICollaboratorListViewModel collaboratorListViewModel,
                                         IShareLoggingHelper shareLoggingHelper,
                                         IStructuredLogging structuredLogging) : base(localizationManager)
        {
            this.shareLoggingHelper = shareLoggingHelper;
            this.structuredLogging = structuredLogging;
            this.connectionHealthChecker = connectionHealthChecker;

            CollaboratorListViewModel = collaboratorListViewModel;

            // The first entry is the NotifyPropertyChanges subscription on StatusChanged, keyed to
            // IsOffline, which is computed from the checker rather than stored. The second ends
            // the dialog when the collaborator list reports the current user removed.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged.NotifyPropertyChanges(this,
                                                                            () => IsOffline),
                collaboratorListViewModel.CurrentUserRemovedFromLorvino
                    .Subscribe(_ => HandleCurrentUserRemovedFromLorvino())
            };
        }

        public LorvinoDescriptor LorvinoDescriptor { get; set; }

        public string Title => LorvinoDescriptor.Title;

        public ICollaboratorListViewModel CollaboratorListViewModel { get; }

        public virtual bool InitializingSharingDialog
        {
            get { return initializingSharingDialog; }
            set
            {
                if (value == initializingSharingDialog) return;
                initializingSharingDialog = value;
                NotifyOfPropertyChange("InitializingSharingDialog");
            }
        }

        /// <summary>
        /// Computed on each read rather than stored, so it follows showInEditorWindow as last set
        /// by InitializeShareDialog; the editor case uses the descriptor's Lid.
        /// </summary>
        public override WindowId ParentWindowId
        {
            get
            {
                return !showInEditorWindow
                    ? WindowId.MainWindow
                    : WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid);
            }
        }

        public bool IsOffline => !connectionHealthChecker.IsOnline;

        /// <summary>
        /// Because this is async void, the caller regains control at the first await and cannot
        /// wait for the load. InitializingSharingDialog is true only while the collaborator list
        /// loads, and the log entry is written afterwards.
        /// </summary>
        public async void InitializeShareDialog(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;

            InitializingSharingDialog = true;
            var isCollaboratorListLoadSucceeded = await CollaboratorListViewModel.InitializeCollaboratorList(lorvinoDescriptor, showInEditorWindow);
            InitializingSharingDialog = false;

            LogPitchShareDialogLoad(isCollaboratorListLoadSucceeded);
        }

        /// <summary>
        /// The result carries only the action; no other dialog state is passed back.
        /// </summary>
        public override ShareDialogResult CreateNewResult(ShareDialogUserAction userAction)
        {
            return new ShareDialogResult { Action = userAction };
        }

        /// <summary>
        /// Clearing the list after DisposeAll leaves it empty, so a second Dispose has no
        /// subscriptions left to dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            subscriptions.DisposeAll();
            subscriptions.Clear();

            CollaboratorListViewModel.Dispose();
        }

        /// <summary>
        /// The close is logged, with the Parent trigger, before base.Close runs.
        /// </summary>
        public override void Close()
        {
            structuredLogging.CreateShareLog(LorvinoDescriptor, ActionLogFieldValues.Close,
                                             ObjectLogFieldValues.PitchShareDialog, TriggerLogFieldValues.Parent)
                             .Log();
            base.Close();
        }

        protected override void InitializeUI()
        {
        }

        #region Log

        private void LogPitchShareDialogLoad(bool isSucceeded)
        {
            // Null is passed for the privacy level; only the outcome of the collaborator list load
            // is reported.
            shareLoggingHelper.LogShareDialogLoad(LorvinoDescriptor,
                                                  onlinePrivacyLevel: null,
                                                  isCollaboratorListLoadSucceeded: isSucceeded);
        }

        #endregion

        /// <summary>
        /// IsDialogClosedUsingTheKeyboard is cleared before DialogResult is set, because this close
        /// comes from the removal subscription rather than from a key.
        /// </summary>
        private void HandleCurrentUserRemovedFromLorvino()
        {
            IsDialogClosedUsingTheKeyboard = false;
            DialogResult = ShareDialogUserAction.PermissionsChanged;
        }
    }
}
