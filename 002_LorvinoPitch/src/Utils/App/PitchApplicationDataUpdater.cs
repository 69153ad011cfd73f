/*
 * Adapts the shared application data updater: the update step that needs authentication does no
 * work, and the general update is handed to the base class unchanged.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Utils;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchApplicationDataUpdater : ApplicationDataUpdater
    {
        public PitchApplicationDataUpdater(IPreferencesDataStorage preferencesDataStorage, IFontUpdater fontUpdater)
            : base(preferencesDataStorage, fontUpdater)
        {
        }

        /// <summary>
        /// A completed task is returned, so awaiting callers continue straight away.
        /// </summary>
        public override Task UpdateDataThatRequiresAuthenticationAsync()
        {
            return Task.FromResult(true);
        }

        public override Task UpdateDataAsync()
        {
            return base.UpdateDataAsync();
        }
    }
}
