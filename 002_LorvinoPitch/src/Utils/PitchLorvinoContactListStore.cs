/*
 * Supplies the base contact-list store with the share service's contact list, requested with
 * hidden members and Zen users filtered out.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Utils;

namespace Lorvino.Pitch.Utils
{
    public class PitchLorvinoContactListStore : LorvinoContactListStore
    {
        private readonly IShareService shareService;

        public PitchLorvinoContactListStore(IShareService shareService)
        {
            this.shareService = shareService;
        }

        protected override async Task<LorvinoUserContactList> GetLorvinoUserContactList()
        {
            // Both filters are requested in the service call itself; nothing is filtered here.
            return await shareService.GetLorvinoUserContactListAsync(filterOutHiddenMembers: true, filterOutZenUsers: true);
        }
    }
}
