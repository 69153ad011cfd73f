namespace JalleRio.Windows.Common.Core.Models
{
    /// <summary>
    /// The user authenticator's reading of one product's licence information.
    /// </summary>
    public class LicenseData
    {
        public LicenseData(bool hasLicense)
        {
            HasLicense = hasLicense;
        }

        public bool HasLicense { get; }
    }
}
