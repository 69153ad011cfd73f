/*
 * Upsell dialog whose content is localized strings plus an image URI. Initialize takes the
 * descriptor, the dialog type and the source, the same arguments as the factory's upsell creator.
 */
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchUpsellDialogViewModel : IDialogViewModelBaseWithResult<PitchUpsellDialogResult>
    {
        I18nString Title { get; }
        I18nString Subtitle { get; }
        I18nString FeatureList { get; }
        I18nString FeatureListIntro { get; }
        I18nString UpgradeButtonText { get; }

        Uri ImageUri { get; }

        void Initialize(LorvinoDescriptor lorvinoDescriptor, UpsellDialogType upsellDialogType, UpsellDialogSource dialogSource);
    }
}
