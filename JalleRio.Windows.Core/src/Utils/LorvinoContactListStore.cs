using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// The people the signed-in user can invite: fetched on first use and kept; fetched again
    /// while the fetch fails.
    /// </summary>
    public abstract class LorvinoContactListStore : ILorvinoContactListStore
    {
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        private LorvinoUserContactList contactList;

        /// <summary>
        /// An empty list while it cannot be fetched.
        /// </summary>
        public async Task<LorvinoUserContactList> GetContactListAsync()
        {
            await gate.WaitAsync();
            try
            {
                if (contactList == null)
                {
                    contactList = await GetLorvinoUserContactList();
                }

                return contactList ?? new LorvinoUserContactList();
            }
            finally
            {
                gate.Release();
            }
        }

        protected abstract Task<LorvinoUserContactList> GetLorvinoUserContactList();
    }
}
