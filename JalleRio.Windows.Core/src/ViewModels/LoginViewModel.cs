/*
 * Holds the sign-in form's email, password, error text and busy flag, and allows a sign-in only
 * while idle and online. A subscription made in the constructor to the connection checker's status
 * changes re-raises IsOffline and CanLogin, so the form follows the network; Dispose ends that
 * subscription. Login checks CanLogin, then the fields, then awaits the authenticator, with
 * IsLoggingIn set around the call so a second call made meanwhile returns at once.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The sign-in page: email and password, signed in through the user authenticator. Once the
    /// user is signed in the main window moves on to the home screen by itself.
    /// </summary>
    public abstract class LoginViewModel : ConductorItemBase, ILoginViewModel
    {
        private readonly ITranslationManager translationManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IUriNavigator uriNavigator;
        private readonly IUserAuthenticator userAuthenticator;
        /// <summary>
        /// Kept only so Dispose can end the status-change subscription made in the constructor.
        /// </summary>
        private readonly IDisposable connectionSubscription;
        private string email;
        private string password;
        private string errorMessage;
        private bool isLoggingIn;

        protected LoginViewModel(
            ITranslationManager translationManager,
            ILoginLoggingHelper loginLoggingHelper,
            IConnectionHealthChecker connectionHealthChecker,
            IUriNavigator uriNavigator,
            IUserAuthenticator userAuthenticator,
            IViewManager viewManager,
            IFacebookLoginDialogViewModel facebookLoginDialogViewModel,
            IEnvironmentInfoProvider environmentInfoProvider,
            IProductCapabilities productCapabilities)
        {
            this.translationManager = translationManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.uriNavigator = uriNavigator;
            this.userAuthenticator = userAuthenticator;
            // IsOffline and CanLogin are computed from the checker on each read, so nothing else
            // tells the view they changed; this handler raises both on every status change.
            connectionSubscription = connectionHealthChecker.StatusChanged.Subscribe(_ =>
            {
                NotifyOfPropertyChange(nameof(IsOffline));
                NotifyOfPropertyChange(nameof(CanLogin));
            });
        }

        public abstract bool IsFacebookLoginVisible { get; }

        public abstract bool IsSignUpLinkVisible { get; }

        public string Email
        {
            get => email;
            set
            {
                if (Set(ref email, value))
                {
                    NotifyOfPropertyChange(nameof(CanLogin));
                }
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (Set(ref password, value))
                {
                    NotifyOfPropertyChange(nameof(CanLogin));
                }
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            private set => Set(ref errorMessage, value);
        }

        public bool IsLoggingIn
        {
            get => isLoggingIn;
            private set
            {
                // Raising CanLogin here blocks Login for the length of a sign-in and allows it
                // again when the finally block in Login clears the flag.
                if (Set(ref isLoggingIn, value))
                {
                    NotifyOfPropertyChange(nameof(CanLogin));
                }
            }
        }

        public bool IsOffline => !connectionHealthChecker.IsOnline;

        /// <summary>
        /// Example: online and idle gives true; offline, or a sign-in already running, gives false,
        /// and Login then returns without touching the fields or the error.
        /// </summary>
        public bool CanLogin => !IsLoggingIn && !IsOffline;

        /// <summary>
        /// Signs in with the entered email and password; an empty field or a refusal is shown in
        /// <see cref="ErrorMessage"/> (a refusal also clears the password).
        /// </summary>
        public async Task Login()
        {
            if (!CanLogin)
            {
                return;
            }

            // The email needs a non-space character but the password only needs to be non-empty,
            // so a password of spaces is sent as typed; only the email is trimmed before sending.
            if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = translationManager.GetTranslation("LoginFieldsMissing");
                return;
            }

            IsLoggingIn = true;
            // The error is cleared only once the fields pass, so an earlier error stays visible
            // until a real attempt starts.
            ErrorMessage = null;
            try
            {
                // A true result leaves the form and its fields as they are; only a false result
                // sets the error and empties the password.
                if (!await userAuthenticator.LoginAsync(Email.Trim(), Password))
                {
                    ErrorMessage = translationManager.GetTranslation("LoginFailed");
                    Password = string.Empty;
                }
            }
            finally
            {
                // In finally so an exception from the authenticator still clears the busy flag and
                // re-enables CanLogin; the exception itself still reaches the caller.
                IsLoggingIn = false;
            }
        }

        public void NavigateToPricingPage()
        {
            uriNavigator.TryNavigateToUpgradeToPremimum();
        }

        /// <summary>
        /// Virtual for derived pages; the connection subscription ends only when this base body
        /// runs.
        /// </summary>
        public virtual void Dispose()
        {
            connectionSubscription.Dispose();
        }
    }
}
