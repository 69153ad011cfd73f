/*
 * Notification bar state for trial or license expiry: days left, expiry bucket, license kind and
 * visibility, with actions to close, reset that close, and upgrade.
 */
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchExpirationNotificationBarViewModel
    {
        bool IsInTrialMode { get; }

        PitchExpirationStatus ExpiresIn { get; }

        bool IsSingleUserLicense { get; }

        int DaysLeft { get; }

        bool IsLessThanOneWeekLeft { get; }

        bool IsGroupAdmin { get; }

        bool IsVisible { get; }

        bool IsUpgradeAvailable { get; }

        void ResetCloseClicked();

        void CloseClicked();

        void Upgrade();
    }
}
