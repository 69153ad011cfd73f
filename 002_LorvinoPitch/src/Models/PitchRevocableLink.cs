/*
 * Describes a revocable link by its name, analytics visibility, viewer identification rule, UTC
 * creation time and descriptor. The constructor fixes LinkId, while every other property stays
 * writable.
 */
using System;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Models
{
    public class PitchRevocableLink
    {
        public PitchRevocableLink(string name, bool visibleOnAnalytics, bool viewerIdentificationRequired, DateTime generatedAtUtc, string linkId, LorvinoDescriptor lorvinoDescriptor)
        {
            Name = name;
            VisibleOnAnalytics = visibleOnAnalytics;
            ViewerIdentificationRequired = viewerIdentificationRequired;
            // The value is stored as given, with no conversion to UTC here.
            GeneratedAtUtc = generatedAtUtc;
            LinkId = linkId;
            LorvinoDescriptor = lorvinoDescriptor;
        }
        public string LinkId { get; }
        public string Name { get; set; }
        public bool VisibleOnAnalytics { get; set; }
        public bool ViewerIdentificationRequired { get; set; }
        public DateTime GeneratedAtUtc { get; set; }
        public LorvinoDescriptor LorvinoDescriptor { get; set; }
    }
}
