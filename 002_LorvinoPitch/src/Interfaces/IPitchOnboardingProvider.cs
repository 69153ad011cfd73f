/*
 * Tracks whether onboarding is enabled, publishes its changes, refreshes it asynchronously, tells
 * whether a descriptor is the onboarding Lorvino, and clears the onboarding flag.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchOnboardingProvider
    {
        bool IsOnboardingEnabled { get; }

        IObservable<bool> OnboardingStateChanged { get; }

        Task UpdateOnboardingEnabledAsync();

        bool IsOnboardingLorvino(LorvinoDescriptor descriptor);

        void ClearOnboardingFlag();
    }
}
