using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.Share;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The users the signed-in user can invite to a presentation.
    /// </summary>
    public interface ILorvinoContactListStore
    {
        /// <summary>
        /// The contact list; loaded on first use and kept.
        /// </summary>
        Task<LorvinoUserContactList> GetContactListAsync();
    }
}
