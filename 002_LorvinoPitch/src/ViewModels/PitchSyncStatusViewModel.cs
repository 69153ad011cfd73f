/*
 * Extends the base sync status view model so that a template update counts as sync activity. The
 * constructor subscribes to the template updater's change stream. Each new value goes through
 * IsTemplateUpdateInProgress, which raises notifications for itself, IsSyncInProgress and
 * IsManualSyncEnabled and then refreshes the status UI. The subscription sits in a
 * CompositeDisposable that is released after the base class in Dispose.
 */
using System;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;
using System.Reactive.Disposables;


namespace Lorvino.Pitch.ViewModels
{
    public class PitchSyncStatusViewModel : SyncStatusViewModel
    {
        private readonly IPitchTemplateUpdater templateUpdater;
        private readonly CompositeDisposable subscriptions;

        public PitchSyncStatusViewModel(I18n i18n,
            IPreferencesDataStorage preferencesDataStorage,
            ICustomIntervalFormatter customIntervalFormatter,
            IConnectionHealthChecker connectionHealthChecker,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            ISyncManager syncManager,
            ISyncCommandList syncCommandList,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IPitchTemplateUpdater templateUpdater,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory)
            : base(i18n, preferencesDataStorage, customIntervalFormatter, connectionHealthChecker,
                  lorvinoDescriptorFilter, syncManager, syncCommandList, homeScreenLoggingHelper,
                  localCancellationCoordinatorFactory)
        {
            this.templateUpdater = templateUpdater;

            // The subscription is kept so that Dispose can stop updates from reaching this view
            // model once it is gone.
            subscriptions = new CompositeDisposable
            {
                templateUpdater.IsUpdateInProgressChanged.Subscribe(updateInProgress =>
                {
                    IsTemplateUpdateInProgress = updateInProgress;
                })
            };
        }

        private bool isTemplateUpdateInProgress;

        /// <summary>
        /// True while either a base sync or a template update is running.
        /// </summary>
        public override bool IsSyncInProgress => base.IsSyncInProgress || IsTemplateUpdateInProgress;

        public virtual bool IsTemplateUpdateInProgress
        {
            get { return isTemplateUpdateInProgress; }
            private set
            {
                // Repeated events with the same value return here, so they raise no notifications
                // and cause no UI refresh.
                if (isTemplateUpdateInProgress == value)
                {
                    return;
                }

                isTemplateUpdateInProgress = value;

                // IsSyncInProgress is derived from this flag, so it and IsManualSyncEnabled are
                // announced before the status UI is redrawn.
                NotifyOfPropertyChange(() => IsTemplateUpdateInProgress);
                NotifyOfPropertyChange(nameof(IsSyncInProgress));
                NotifyOfPropertyChange(nameof(IsManualSyncEnabled));
                UpdateSyncStatusUI();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            subscriptions.Dispose();
        }

        public override void UpdateSyncStatusText()
        {
            // The template message takes over only when nothing else applies. For example, if the
            // app is offline while templates update, the base text is shown instead.
            if (!IsOffline && !IsLorvinoListLoadingFromStore && !IsLorvinoSyncInProgress && IsTemplateUpdateInProgress)
            {
                SyncStatusText = i18n.UpdatingTemplatesStatusText;
                return;
            }

            base.UpdateSyncStatusText();
        }
    }
}
