using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Sign-in sessions and the signed-in user's account. Each call throws when the backend cannot
    /// be reached.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// Null when the backend refuses the email and password.
        /// </summary>
        Task<SessionData> LoginAsync(string email, string password, CancellationToken cancellationToken);

        /// <summary>
        /// Renews a session; null when the backend no longer accepts it.
        /// </summary>
        Task<SessionData> RefreshSessionAsync(string sessionToken, CancellationToken cancellationToken);

        /// <summary>
        /// The account of the session in the service token store; null when it is not accepted.
        /// </summary>
        Task<UserAccount> GetUserAccountAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Ends the session on the backend.
        /// </summary>
        Task LogoutAsync(string sessionToken);
    }
}
