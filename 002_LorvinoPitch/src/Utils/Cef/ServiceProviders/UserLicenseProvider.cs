/*
 * Supplies the page with the user account JSON stored in preferences.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class UserLicenseProvider : EditorServiceProviderBase, IUserLicenseProvider
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public UserLicenseProvider(IPreferencesDataStorage preferencesDataStorage)
        {
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public Task<string> LoadUserLicense()
        {
            // Read at call time and returned as an already completed task, so later changes show
            // up on the next call.
            return Task.FromResult(preferencesDataStorage.UserAccountJson);
        }
    }
}
