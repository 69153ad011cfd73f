using System;
using System.Globalization;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Specific;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// One product licence of the user, as the backend reports it.
    /// </summary>
    public class LicenseInformation
    {
        /// <summary>
        /// The user holds this licence (paid or trial).
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool IsExpired { get; set; }

        public bool IsInTrial { get; set; }

        /// <summary>
        /// The end of the licence in Budapest local time, as the backend writes it (e.g.
        /// "2024-05-31T23:59:59").
        /// </summary>
        public string ValidUntil { get; set; }

        public bool IsSingleUser { get; set; }

        public string LicenseName { get; set; }

        /// <summary>
        /// Null for a licence that belongs to no organisation.
        /// </summary>
        public LicenseOrganization Organization { get; set; }

        /// <summary>
        /// The licence type's id as the backend sends it, already obfuscated; it is only logged.
        /// </summary>
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public Oid ObfuscatedLicenseTypeId { get; set; }

        public Features Features { get; set; } = new Features();

        /// <summary>
        /// ValidUntil as a Budapest local time (Kind Unspecified); DateTime.MinValue when it is
        /// missing or cannot be read.
        /// </summary>
        public DateTime ValidUntilDateTime()
        {
            return DateTime.TryParse(ValidUntil, CultureInfo.InvariantCulture, DateTimeStyles.None, out var validUntil)
                ? DateTime.SpecifyKind(validUntil, DateTimeKind.Unspecified)
                : DateTime.MinValue;
        }
    }
}
