using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The signed-in user's stored account and sign-in session.
    /// </summary>
    public interface IPreferencesDataStorage
    {
        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        UserAccount UserAccount { get; }

        /// <summary>
        /// The account as JSON, the form the editor reads.
        /// </summary>
        string UserAccountJson { get; }

        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        SessionData SessionData { get; }

        /// <summary>
        /// Keeps (and stores) the account, with its effective licence chosen.
        /// </summary>
        void UpdateUserAccount(UserAccount userAccount);

        /// <summary>
        /// Keeps (and stores) the sign-in session; null forgets it.
        /// </summary>
        void UpdateSessionData(SessionData sessionData);
    }
}
