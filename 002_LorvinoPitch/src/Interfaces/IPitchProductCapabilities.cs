/*
 * Product capabilities plus flags for comment invitations, live Lorvino and analytics
 * availability.
 */
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchProductCapabilities : IProductCapabilities
    {
        bool CanInviteForComment { get; }

        bool IsLiveLorvinoEnabled { get; }

        bool IsPitchAnalyticsAvailable { get; }
    }
}
