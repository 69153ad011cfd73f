/*
 * Implements several application interfaces on one object, so the view model tests can hand the
 * same instance to every dependency; the tests push culture and authentication events through its
 * public subjects and read its logout counter. FakePage answers close requests from its Refuses
 * flag and keeps every deactivation's close flag in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Tests.Core
{
    /// <summary>
    /// Stand-ins for the view model tests: translations are their keys, schedulers run at once.
    /// </summary>
    internal class ViewModelFakes : ILocalizationManager, ITranslationManager, IAppDependentI18n, IUserAuthenticator,
        ISchedulerHelper, IProductCapabilities, IPreferencesDataStorage
    {
        /// <summary>
        /// Tests push values into these subjects; CultureChanged and
        /// AuthenticationResultCachedStream expose them, so subscribers receive only what a test
        /// sends.
        /// </summary>
        public readonly Subject<CultureInfo> CultureChanges = new Subject<CultureInfo>();
        public readonly Subject<AuthenticationResult> Authentication = new Subject<AuthenticationResult>();

        public ViewModelFakes()
        {
            // The object passes itself as both arguments, so this I18n reads culture changes and
            // translations from the same instance.
            I18n = new I18n(this, this);
        }

        public int LogoutCount { get; private set; }

        public IObservable<CultureInfo> CultureChanged => CultureChanges;
        public CultureInfo CurrentUICulture => CultureInfo.InvariantCulture;
        public string GetTranslation(string key) => key;
        public string GetTranslation(string key, CultureInfo cultureInfo) => key;

        public I18n I18n { get; }
        public I18nString SyncedPrezisFilterName => I18n.AllPrezisFilter;
        public void Dispose() => I18n.Dispose();

        public IObservable<AuthenticationResult> AuthenticationResultCachedStream => Authentication;
        public IObservable<UserAccount> LicenseStateUpdated => Observable.Never<UserAccount>();
        public bool IsUserAllowedToRunDesktop => true;
        /// <summary>
        /// Throwing NotSupportedException makes any call to these members fail the test at once
        /// rather than return a default value.
        /// </summary>
        public LicenseData GetLicenseData(LicenseInformation licenseInformation) => throw new NotSupportedException();
        public Task RefreshUserNameAsync() => Task.CompletedTask;
        public Task<bool> LoginAsync(string email, string password) => Task.FromResult(true);
        public Task LogoutAsync()
        {
            // LogoutCount lets a test check how many times logout was requested.
            LogoutCount++;
            return Task.CompletedTask;
        }

        public IScheduler UIScheduler => ImmediateScheduler.Instance;
        public IScheduler TimerScheduler => ImmediateScheduler.Instance;
        /// <summary>
        /// Zero durations mean no visible-message or minimum-loading wait delays an assertion.
        /// </summary>
        public TimeSpan TemporaryMessagesVisibleTime => TimeSpan.Zero;
        public TimeSpan MinimumLoadingTime => TimeSpan.Zero;
        public void ScheduleTaskToRun(Action action) => action();
        /// <summary>
        /// The factory's task is started but not awaited; the call returns once the task's
        /// synchronous part has run.
        /// </summary>
        public void ScheduleTaskToRun(Func<Task> taskFactory) => taskFactory();
        public ITimeMeasure StartTimeMeasure() => throw new NotSupportedException();

        public IObservable<bool> IsLorvinoCreationEnabledChanged => Observable.Return(true);

        public UserAccount UserAccount { get; set; }
        public string UserAccountJson => null;
        public SessionData SessionData => null;
        /// <summary>
        /// UpdateUserAccount only replaces the settable UserAccount, which tests can also set
        /// directly.
        /// </summary>
        public void UpdateUserAccount(UserAccount userAccount) => UserAccount = userAccount;
        public void UpdateSessionData(SessionData sessionData) => throw new NotSupportedException();
    }

    /// <summary>
    /// A page that records its deactivations.
    /// </summary>
    internal class FakePage : JalleRio.Windows.Core.ViewModels.ConductorItemBase, IDefaultContentViewModel, ISettingsViewModel
    {
        public readonly List<bool> Deactivations = new List<bool>();

        public bool IsCheckForUpdatesEnabled => true;
        public bool IsUpdateInstalled => false;
        public bool Refuses { get; set; }

        /// <summary>
        /// The callback receives false while Refuses is set, which is how a test makes the active
        /// page block closing.
        /// </summary>
        public override void CanClose(Action<bool> callback) => callback(!Refuses);

        /// <summary>
        /// Each deactivation appends its close flag, so the list keeps the order of set-aside and
        /// closing deactivations.
        /// </summary>
        protected override void OnDeactivate(bool close) => Deactivations.Add(close);
    }
}
