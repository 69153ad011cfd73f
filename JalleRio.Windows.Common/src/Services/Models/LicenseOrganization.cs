namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The organisation a group licence belongs to, as seen by the signed-in user.
    /// </summary>
    public class LicenseOrganization
    {
        public string Id { get; set; }

        public bool IsAdmin { get; set; }

        public string GroupAdminEmail { get; set; }
    }
}
