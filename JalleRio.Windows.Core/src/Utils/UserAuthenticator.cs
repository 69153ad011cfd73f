/*
 * Keeps the signed-in state in preferences storage and mirrors the session and CSRF tokens into
 * the service token store and the CSRF provider. Sign-in, each successful refresh and the first
 * read of the result stream publish on a one-value replay subject, so a late subscriber gets the
 * latest result; sign-out clears storage, cancels the logout round and publishes UserLoggedOut.
 * Refreshes run through the scheduler helper and are planned through a single serial slot: after a
 * confirmed account the next refresh uses the normal interval, and after a refused or failed one
 * it uses the other interval.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Signs the user in and out through the user service (signing out unloads the account's
    /// presentations from the store) and keeps the session (session and CSRF tokens) and the
    /// account with its licence fresh: refreshed every
    /// <see cref="NormalRefreshInterval"/>, or every
    /// <see cref="RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid"/> while the session or
    /// account could not be confirmed, and again when the connection comes back.
    /// </summary>
    public abstract class UserAuthenticator : IUserAuthenticator, IDisposable
    {
        private readonly IUserService userService;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ICsrfTokenProvider csrfTokenProvider;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IGlobalCancellationCoordinator globalCancellationCoordinator;
        private readonly IServiceTokenStore serviceTokenStore;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly ReplaySubject<AuthenticationResult> authenticationResults = new ReplaySubject<AuthenticationResult>(1);
        private readonly Subject<UserAccount> licenseStateUpdated = new Subject<UserAccount>();
        /// <summary>
        /// Holds at most one planned refresh: assigning a new timer disposes the old one, and
        /// assigning null cancels it.
        /// </summary>
        private readonly SerialDisposable scheduledRefresh = new SerialDisposable();
        private readonly IDisposable connectionSubscription;
        private readonly object gate = new object();
        /// <summary>
        /// Set by every Publish, so once any result has gone out the stored sign-in is not
        /// published again.
        /// </summary>
        private bool isResultPublished;

        protected UserAuthenticator(
            IUserService userService,
            IPreferencesDataStorage preferencesDataStorage,
            ILoginLoggingHelper loginLoggingHelper,
            ICsrfTokenProvider csrfTokenProvider,
            ILorvinoStore lorvinoStore,
            IEnvironmentInfoProvider environmentInfoProvider,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            ITranslationManager translationManager,
            IFolderStore folderStore,
            IServiceTokenStore serviceTokenStore,
            IConnectionHealthChecker connectionHealthChecker,
            ISchedulerHelper schedulerHelper)
        {
            this.userService = userService;
            this.preferencesDataStorage = preferencesDataStorage;
            this.csrfTokenProvider = csrfTokenProvider;
            this.lorvinoStore = lorvinoStore;
            this.globalCancellationCoordinator = globalCancellationCoordinator;
            this.serviceTokenStore = serviceTokenStore;
            // In the back-online subscription below, Switch drops a delay that is still running
            // when the next online event comes: with a 10-second delay and two events 4 seconds
            // apart, one refresh starts 10 seconds after the second event.
            this.schedulerHelper = schedulerHelper;

            // Back online (e.g. after sleep): wait for the connection to settle, then refresh.
            connectionSubscription = connectionHealthChecker.StatusChanged
                .Where(isOnline => isOnline)
                .Select(_ => Observable.Timer(WaitingForConnectToInternetAfterSleepTimeSpan, schedulerHelper.TimerScheduler))
                .Switch()
                .Subscribe(_ => RefreshInBackground());
        }

        /// <summary>
        /// With a stored sign-in, its result is published on first use (from the stored account)
        /// and a refresh is started.
        /// </summary>
        public IObservable<AuthenticationResult> AuthenticationResultCachedStream
        {
            get
            {
                // The read itself triggers the stored publish, so the publish has happened before
                // the caller subscribes, and the replay hands that result over.
                PublishStoredSignInOnce();
                return authenticationResults;
            }
        }

        public IObservable<UserAccount> LicenseStateUpdated => licenseStateUpdated;

        /// <summary>
        /// True while the stored account holds a licence that has not expired.
        /// </summary>
        public bool IsUserAllowedToRunDesktop => GetLicenseData(preferencesDataStorage.UserAccount?.EffectiveLicenseInformation).HasLicense;

        protected abstract TimeSpan NormalRefreshInterval { get; }

        protected abstract TimeSpan RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid { get; }

        protected abstract TimeSpan WaitingForConnectToInternetAfterSleepTimeSpan { get; }

        public LicenseData GetLicenseData(LicenseInformation licenseInformation)
        {
            // Missing, disabled or expired licence information gives no licence.
            return new LicenseData(licenseInformation != null && licenseInformation.IsEnabled && !licenseInformation.IsExpired);
        }

        public async Task<bool> LoginAsync(string email, string password)
        {
            try
            {
                var session = await userService.LoginAsync(email, password, CancellationToken.None);
                // No state has changed yet when the service returns no session.
                if (session == null)
                {
                    return false;
                }

                ApplySession(session);
                var userAccount = await userService.GetUserAccountAsync(CancellationToken.None);
                if (userAccount == null)
                {
                    // Without an account, the session just applied is cleared again, so storage is
                    // not left with a session but no account.
                    ApplySession(null);
                    return false;
                }

                // Stores the account, publishes Login, emits the licence state and plans the
                // normal refresh.
                ApplyUserAccount(userAccount, AuthenticationEvent.Login);
                // The new session is confirmed too: per-user stores (the editor's key/value store) reload on this.
                Publish(new AuthenticationResult(AuthenticationEvent.UserAuthenticated, GetLicenseData(userAccount.EffectiveLicenseInformation).HasLicense));
                return true;
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                return false;
            }
        }

        public async Task LogoutAsync()
        {
            // Read before ApplySession(null) clears it, so the backend logout can still name the
            // session.
            var sessionToken = preferencesDataStorage.SessionData?.SessionToken;
            scheduledRefresh.Disposable = null;
            // Ends the current logout round, cancelling work that holds its token, such as a
            // running sync command; the next token read opens a new round.
            globalCancellationCoordinator.Cancel(CancellationReason.Logout);
            ApplySession(null);
            preferencesDataStorage.UpdateUserAccount(null);
            lorvinoStore.UnloadLorvinoDescriptors();
            // Published after storage and the store are cleared; SyncManager answers it by
            // reporting its waiting commands Cancelled.
            Publish(new AuthenticationResult(AuthenticationEvent.UserLoggedOut, false));

            // The backend call comes last and its failure is ignored, so the local sign-out never
            // depends on the network.
            if (!string.IsNullOrEmpty(sessionToken))
            {
                try
                {
                    await userService.LogoutAsync(sessionToken);
                }
                catch (Exception)
                {
                    // The session is forgotten here either way; the backend lets it expire.
                }
            }
        }

        public async Task RefreshUserNameAsync()
        {
            var storedAccount = preferencesDataStorage.UserAccount;
            if (storedAccount == null)
            {
                return;
            }

            var userAccount = await userService.GetUserAccountAsync(CancellationToken.None);
            // Only the first name is copied, and only when the fetched account is the stored user;
            // nothing is published.
            if (userAccount != null && userAccount.UserId == storedAccount.UserId)
            {
                storedAccount.FirstName = userAccount.FirstName;
                preferencesDataStorage.UpdateUserAccount(storedAccount);
            }
        }

        /// <summary>
        /// Renews the stored session and reads the account again; schedules the next refresh.
        /// </summary>
        public async Task<RefreshStoredAuthAndAccountResult> RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken cancellationToken)
        {
            var storedSession = preferencesDataStorage.SessionData;
            if (string.IsNullOrEmpty(storedSession?.SessionToken))
            {
                // With no stored session token, nothing is renewed and no further refresh is
                // planned.
                return RefreshStoredAuthAndAccountResult.NotAuthenticated;
            }

            try
            {
                // The caller's token cancels both service calls; RefreshInBackground passes None.
                var session = await userService.RefreshSessionAsync(storedSession.SessionToken, cancellationToken);
                if (session == null)
                {
                    // A refused renewal leaves the stored session as it was and plans a retry at
                    // the other interval.
                    ScheduleRefresh(RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid);
                    return RefreshStoredAuthAndAccountResult.NotAuthenticated;
                }

                ApplySession(session);
                var userAccount = await userService.GetUserAccountAsync(cancellationToken);
                // An account without a valid user id is treated like a missing one.
                if (userAccount == null || !userAccount.UserId.IsValid())
                {
                    ScheduleRefresh(RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid);
                    return RefreshStoredAuthAndAccountResult.NotAuthenticated;
                }

                // Success publishes UserAuthenticated again, which SyncManager turns into a full
                // synchronization, and plans the normal interval.
                ApplyUserAccount(userAccount, AuthenticationEvent.UserAuthenticated);
                return RefreshStoredAuthAndAccountResult.Success;
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Only a cancellation asked for by the caller returns Failed without a retry; any
                // other exception, including a cancellation from elsewhere, plans one.
                return RefreshStoredAuthAndAccountResult.Failed;
            }
            catch (Exception)
            {
                ScheduleRefresh(RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid);
                return RefreshStoredAuthAndAccountResult.Failed;
            }
        }

        public virtual void Dispose()
        {
            connectionSubscription.Dispose();
            scheduledRefresh.Dispose();
        }

        private void PublishStoredSignInOnce()
        {
            lock (gate)
            {
                var session = preferencesDataStorage.SessionData;
                var userAccount = preferencesDataStorage.UserAccount;
                // Both a stored session token and a stored account are needed; otherwise nothing
                // is published and a later read checks again.
                if (isResultPublished || string.IsNullOrEmpty(session?.SessionToken) || userAccount == null)
                {
                    return;
                }

                // Only the in-memory token holders are set, since storage already holds this
                // session.
                SetTokens(session);
                Publish(new AuthenticationResult(AuthenticationEvent.UserAuthenticated, GetLicenseData(userAccount.EffectiveLicenseInformation).HasLicense));
            }

            // Reached only by the call that published, so the background refresh starts only
            // together with the stored publish, outside the lock.
            RefreshInBackground();
        }

        private void ApplyUserAccount(UserAccount userAccount, AuthenticationEvent authenticationEvent)
        {
            preferencesDataStorage.UpdateUserAccount(userAccount);
            // The account is read back from storage, so the published licence and the emitted
            // account come from what storage holds after the update.
            var storedAccount = preferencesDataStorage.UserAccount;
            Publish(new AuthenticationResult(authenticationEvent, GetLicenseData(storedAccount.EffectiveLicenseInformation).HasLicense));
            licenseStateUpdated.OnNext(storedAccount);
            ScheduleRefresh(NormalRefreshInterval);
        }

        private void ApplySession(SessionData session)
        {
            // Null clears the stored session and every token holder.
            preferencesDataStorage.UpdateSessionData(session);
            SetTokens(session);
        }

        private void SetTokens(SessionData session)
        {
            serviceTokenStore.SessionToken = session?.SessionToken;
            serviceTokenStore.CsrfToken = session?.CsrfToken;
            csrfTokenProvider.CsrfToken = session?.CsrfToken;
        }

        private void Publish(AuthenticationResult result)
        {
            isResultPublished = true;
            authenticationResults.OnNext(result);
        }

        private void ScheduleRefresh(TimeSpan dueTime)
        {
            scheduledRefresh.Disposable = Observable.Timer(dueTime, schedulerHelper.TimerScheduler)
                .Subscribe(_ => RefreshInBackground());
        }

        private void RefreshInBackground()
        {
            // Timers and back-online events reach the refresh only through here, via the scheduler
            // helper and without a cancellation token.
            schedulerHelper.ScheduleTaskToRun(() => RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken.None));
        }
    }
}
