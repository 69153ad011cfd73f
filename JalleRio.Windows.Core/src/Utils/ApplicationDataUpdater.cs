/*
 * Subclasses supply UpdateDataThatRequiresAuthenticationAsync and may override UpdateDataAsync.
 * The base method runs the font step first and the authenticated step second, and only when the
 * preferences hold a user account.
 */
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Refreshes the data the program downloads for itself: at start-up the font catalogue, and
    /// (product-specific) what needs a signed-in user.
    /// </summary>
    public abstract class ApplicationDataUpdater : IApplicationDataUpdater
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IFontUpdater fontUpdater;

        protected ApplicationDataUpdater(IPreferencesDataStorage preferencesDataStorage, IFontUpdater fontUpdater)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.fontUpdater = fontUpdater;
        }

        public virtual async Task UpdateDataAsync()
        {
            // The font step gets CancellationToken.None, so it cannot be cancelled from here. An
            // exception from it stops the authenticated step from running.
            await fontUpdater.UpdateFontInformationAsync(CancellationToken.None);
            // A null account means no user is signed in here, so the authenticated update is
            // skipped rather than attempted.
            if (preferencesDataStorage.UserAccount != null)
            {
                await UpdateDataThatRequiresAuthenticationAsync();
            }
        }

        public abstract Task UpdateDataThatRequiresAuthenticationAsync();
    }
}
