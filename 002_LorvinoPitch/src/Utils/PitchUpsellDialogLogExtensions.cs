/*
 * Converts upsell dialog types and sources into the log field values used for feature and source,
 * throwing NotSupportedException for any value without a case.
 */
using System;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace Lorvino.Pitch.Utils
{
    public static class PitchUpsellDialogLogExtensions
    {
        /// <summary>
        /// Each dialog type has a feature value (PremiumFeature logs as Paywall); any other value
        /// throws, so a new type needs a case added here.
        /// </summary>
        public static FeatureLogFieldValues ToFeatureLogFieldValue(this UpsellDialogType upsellDialogType)
        {
            switch (upsellDialogType)
            {
                case UpsellDialogType.Commenting:
                    return FeatureLogFieldValues.Commenting;
                case UpsellDialogType.LiveLorvino:
                    return FeatureLogFieldValues.LiveLorvino;
                case UpsellDialogType.Analytics:
                    return FeatureLogFieldValues.Analytics;
                case UpsellDialogType.PremiumFeature:
                    return FeatureLogFieldValues.Paywall;
                default:
                    // The exception carries no message, so the failing value has to be found from
                    // the caller.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each of the four sources maps to the same-named source value; any other value, including
        /// an undefined number cast to the enum, throws, so a new source needs a case here.
        /// </summary>
        public static SourceLogFieldValues ToSourceLogFieldValues(this UpsellDialogSource upsellDialogSource)
        {
            switch (upsellDialogSource)
            {
                case UpsellDialogSource.Dashboard:
                    return SourceLogFieldValues.Dashboard;
                case UpsellDialogSource.DetailsView:
                    return SourceLogFieldValues.DetailsView;
                case UpsellDialogSource.Editor:
                    return SourceLogFieldValues.Editor;
                case UpsellDialogSource.ShareViewLink:
                    return SourceLogFieldValues.ShareViewLink;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
