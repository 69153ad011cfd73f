/*
 * Fetches the user's contact list; the two flags ask to filter out hidden members and Zen users.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.Share;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    public interface IShareService
    {
        Task<LorvinoUserContactList> GetLorvinoUserContactListAsync(bool filterOutHiddenMembers, bool filterOutZenUsers);
    }
}
