namespace JalleRio.Windows.Common.Core.Models
{
    /// <summary>
    /// One sign-in or sign-out, as the user authenticator reports it.
    /// </summary>
    public class AuthenticationResult
    {
        public AuthenticationResult(AuthenticationEvent authenticationEvent, bool hasValidLicense)
        {
            AuthenticationEvent = authenticationEvent;
            HasValidLicense = hasValidLicense;
        }

        public AuthenticationEvent AuthenticationEvent { get; }

        public bool HasValidLicense { get; }

        /// <summary>
        /// True for a sign-out, and for a completed sign-in whose licence is valid.
        /// </summary>
        public bool IsLoggedInWithValidLicenseOrLoggedOut()
        {
            return AuthenticationEvent == AuthenticationEvent.UserLoggedOut ||
                   AuthenticationEvent == AuthenticationEvent.Login && HasValidLicense;
        }
    }
}
