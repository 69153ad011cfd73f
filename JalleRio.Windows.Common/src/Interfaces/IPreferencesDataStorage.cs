using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The signed-in user's stored account.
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
    }
}
