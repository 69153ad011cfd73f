namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// One user of a contact list.
    /// </summary>
    public class LorvinoUserContact
    {
        public string Email { get; set; }

        public string Name { get; set; }
    }
}
