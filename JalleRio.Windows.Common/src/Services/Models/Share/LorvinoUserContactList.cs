using System.Collections.Generic;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// The users the signed-in user can invite, as the share service returns them.
    /// </summary>
    public class LorvinoUserContactList
    {
        public List<LorvinoUserContact> Contacts { get; set; } = new List<LorvinoUserContact>();
    }
}
