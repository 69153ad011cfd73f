using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The main window. It shows the splash screen, then the start (sign-in) pages, and the home
    /// screen once a user with a valid licence is signed in; signing out goes back to the start
    /// pages. Each licence refresh is handed to <see cref="HandleLicenseUpdatedAsync"/>.
    /// </summary>
    public abstract class MainShellViewModel : ScreenBase, IMainShellViewModel, IDisposable
    {
        private readonly object splashScreenViewModel;
        private readonly IStartViewModel startViewModel;
        private readonly IApplicationInitializer applicationInitializer;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly IViewManager viewManager;
        private readonly IHomeViewModel homeViewModel;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();
        private object activeItem;
        private bool isLoggedIn;

        protected MainShellViewModel(
            object splashScreenViewModel,
            IStartViewModel startViewModel,
            IFileManager fileManager,
            IApplicationInitializer applicationInitializer,
            IUserAuthenticator userAuthenticator,
            IViewManager viewManager,
            IConnectionHealthChecker connectionHealthChecker,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            IHomeViewModel homeViewModel,
            IDialogDisplayer dialogDisplayer,
            IAutoUpdateManager autoUpdateManager,
            IDialogStackViewModel dialogStackViewModel,
            IEditorLoadingTimeMonitoring editorLoadingTimeMonitoring,
            IPreferencesDataStorage preferencesDataStorage,
            IStructuredLogging structuredLogging,
            ISchedulerHelper schedulerHelper)
        {
            this.splashScreenViewModel = splashScreenViewModel;
            this.startViewModel = startViewModel;
            this.applicationInitializer = applicationInitializer;
            this.autoUpdateManager = autoUpdateManager;
            this.userAuthenticator = userAuthenticator;
            this.viewManager = viewManager;
            this.homeViewModel = homeViewModel;
            this.schedulerHelper = schedulerHelper;
            DialogStackViewModel = dialogStackViewModel;
            activeItem = splashScreenViewModel;
        }

        public IDialogStackViewModel DialogStackViewModel { get; }

        /// <summary>
        /// The page shown: the splash screen, the start pages or the home screen.
        /// </summary>
        public object ActiveItem
        {
            get => activeItem;
            private set => Set(ref activeItem, value);
        }

        /// <summary>
        /// True while the home screen of a signed-in user is shown.
        /// </summary>
        public bool IsLoggedIn
        {
            get => isLoggedIn;
            private set => Set(ref isLoggedIn, value);
        }

        /// <summary>
        /// Runs before the home screen is shown; <paramref name="afterLogin"/> is true when the user
        /// has just signed in (not restored from a stored account).
        /// </summary>
        public virtual async Task PreInitialization(bool afterLogin)
        {
            if (afterLogin)
            {
                await userAuthenticator.RefreshUserNameAsync();
            }
        }

        /// <summary>
        /// Handles the account each time its licence has been refreshed, e.g. by showing an expiry
        /// dialog.
        /// </summary>
        public abstract Task HandleLicenseUpdatedAsync(UserAccount userAccount);

        /// <summary>
        /// Handles data (a link) forwarded by a second start of the application.
        /// </summary>
        public abstract Task AcceptStringDataAsync(string stringData);

        /// <summary>
        /// Runs once the main window has been shown.
        /// </summary>
        public abstract void AfterStartup();

        public abstract bool IsAnyFileDroppableCurrently(IEnumerable<string> files);

        public abstract Task FilesDroppedAsync(IEnumerable<string> files);

        public virtual void Dispose()
        {
            subscriptions.DisposeAll();
            subscriptions.Clear();
            startViewModel.Dispose();
            homeViewModel.Dispose();
        }

        protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            applicationInitializer.Initialize();
            autoUpdateManager.Initialize();

            subscriptions.Add(userAuthenticator.LicenseStateUpdated
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(userAccount => HandleLicenseUpdatedAsync(userAccount).Forget()));
            subscriptions.Add(userAuthenticator.AuthenticationResultCachedStream
                .ObserveOn(schedulerHelper.UIScheduler)
                .Select(result => Observable.FromAsync(() => HandleAuthenticationResultAsync(result)))
                .Concat()
                .Subscribe());

            // Without a stored account no result is cached: the start pages are shown right away.
            if (userAuthenticator.AuthenticationResultCachedStream.TakeFirstImmediatelyWithFallback(null) == null)
            {
                await ShowAsync(startViewModel);
            }
        }

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            await ScreenExtensions.TryActivateAsync(ActiveItem, cancellationToken);
        }

        protected override void OnDeactivate(bool close)
        {
            ScreenExtensions.TryDeactivateAsync(ActiveItem, close).Forget();
            base.OnDeactivate(close);
        }

        private async Task HandleAuthenticationResultAsync(AuthenticationResult result)
        {
            var signedIn = result.AuthenticationEvent != AuthenticationEvent.UserLoggedOut && result.HasValidLicense;
            if (signedIn && !IsLoggedIn)
            {
                await PreInitialization(result.AuthenticationEvent == AuthenticationEvent.Login);
                await ShowAsync(homeViewModel);
                IsLoggedIn = true;
            }
            else if (!signedIn && (IsLoggedIn || ActiveItem == splashScreenViewModel))
            {
                IsLoggedIn = false;
                viewManager.CloseAllNonMainWindows();
                await ShowAsync(startViewModel);
            }
        }

        private async Task ShowAsync(object item)
        {
            if (ReferenceEquals(item, ActiveItem))
            {
                return;
            }

            await ScreenExtensions.TryDeactivateAsync(ActiveItem, false);
            ActiveItem = item;
            if (IsActive)
            {
                await ScreenExtensions.TryActivateAsync(item);
            }
        }
    }
}
