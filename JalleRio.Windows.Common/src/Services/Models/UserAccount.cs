using System;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Specific;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The signed-in user and their licences.
    /// </summary>
    public class UserAccount
    {
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public UserId UserId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public bool IsEdu { get; set; }

        public bool IsAutoRenewal { get; set; }

        /// <summary>
        /// The Pitch licence.
        /// </summary>
        public LicenseInformation Pitch { get; set; }

        /// <summary>
        /// The licence of the core Lorvino product.
        /// </summary>
        public LicenseInformation Core { get; set; }

        /// <summary>
        /// The licence this program goes by; the preferences storage chooses it from the others.
        /// </summary>
        public LicenseInformation EffectiveLicenseInformation { get; set; }

        public bool IsPitchLorvinoCreationEnabled()
        {
            return IsFeatureEnabled(features => features.IsPitchCreate);
        }

        public bool IsShareForCommentingEnabled()
        {
            return IsFeatureEnabled(features => features.CanInviteForPitchComment);
        }

        public bool IsLiveLorvinoEnabled()
        {
            return IsFeatureEnabled(features => features.CanRemotePresent);
        }

        public bool IsPitchAnalyticsAvailable()
        {
            return IsFeatureEnabled(features => features.CanViewPitchAnalytics);
        }

        /// <summary>
        /// A feature is on only while the effective licence is held and not expired, and grants it.
        /// </summary>
        private bool IsFeatureEnabled(Func<Features, bool> isGranted)
        {
            var licence = EffectiveLicenseInformation;
            return licence != null && licence.IsEnabled && !licence.IsExpired && licence.Features != null && isGranted(licence.Features);
        }
    }
}
