using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Core.Interfaces
{
    /// <summary>
    /// Signs the user in and out and keeps their account and licence up to date.
    /// </summary>
    public interface IUserAuthenticator
    {
        /// <summary>
        /// Each sign-in and sign-out; a new subscriber first gets the latest one.
        /// </summary>
        IObservable<AuthenticationResult> AuthenticationResultCachedStream { get; }

        /// <summary>
        /// The account, each time its licence information has been refreshed.
        /// </summary>
        IObservable<UserAccount> LicenseStateUpdated { get; }

        /// <summary>
        /// Whether the app may be used without a signed-in user.
        /// </summary>
        bool IsUserAllowedToRunDesktop { get; }

        LicenseData GetLicenseData(LicenseInformation licenseInformation);

        /// <summary>
        /// Reads the user's name from the backend again, after it was changed elsewhere.
        /// </summary>
        Task RefreshUserNameAsync();

        /// <summary>
        /// Signs the user in with their email and password; false when the backend refuses.
        /// </summary>
        Task<bool> LoginAsync(string email, string password);

        /// <summary>
        /// Signs the user out and forgets the stored account.
        /// </summary>
        Task LogoutAsync();
    }
}
