namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// The users the signed-in user can invite, as the share service returns them. The first
    /// commit reads none of its members.
    /// </summary>
    public class LorvinoUserContactList
    {
    }
}
