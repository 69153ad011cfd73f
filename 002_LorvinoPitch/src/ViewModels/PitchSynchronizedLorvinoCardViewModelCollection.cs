/*
 * Keeps onboarding cards at the front of a synchronized card collection while onboarding is
 * enabled. The overrides of move, insert, add and ordering put onboarding cards at index 0 and
 * place other cards right after the leading run of onboarding cards. When onboarding is off, they
 * defer to the base class. Position changes happen under the write lock of the reader/writer lock
 * that is also passed to the base class. GetOnboardingLorvinoCount counts only from the start, so
 * it relies on onboarding cards forming an unbroken prefix.
 */
using System;
using System.Linq;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchSynchronizedLorvinoCardViewModelCollection : SynchronizedLorvinoCardViewModelCollection
    {
        /// <summary>
        /// This is the same lock instance handed to the base class, so the overrides guard the same
        /// data as the base methods.
        /// </summary>
        private readonly IReaderWriterLock readerWriterLock;
        private readonly IPitchOnboardingProvider onboardingProvider;

        public PitchSynchronizedLorvinoCardViewModelCollection(ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            ILorvinoFilterProvider lorvinoFilterProvider, IGlobalCancellationCoordinator globalCancellationCoordinator,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, IReaderWriterLock readerWriterLock,
            IPitchOnboardingProvider onboardingProvider, IProductCapabilities productCapabilities)
            : base(
                lorvinoDescriptorFilter, lorvinoFilterProvider, globalCancellationCoordinator, localCancellationCoordinatorFactory,
                readerWriterLock, productCapabilities)
        {
            this.readerWriterLock = readerWriterLock;
            this.onboardingProvider = onboardingProvider;
        }

        public override void MoveToBeginning(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            // When onboarding is off, or the card is itself an onboarding card, the base behaviour
            // applies unchanged.
            if (!onboardingProvider.IsOnboardingEnabled || onboardingProvider.IsOnboardingLorvino(lorvinoCardViewModel.LorvinoDescriptor))
            {
                base.MoveToBeginning(lorvinoCardViewModel);
                return;
            }

            using (readerWriterLock.WriteLock())
            {
                // The Lorvino is not an Onboarding one, so the target position
                // should be after all the Onboarding Lorvino.
                int targetIndex = GetOnboardingLorvinoCount();
                // Example: with three onboarding cards in front, a card at index 7 moves to index
                // 3.
                int currentIndex = IndexOf(lorvinoCardViewModel);
                Move(currentIndex, targetIndex);
            }
        }

        public override void InsertToBeginning(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            // Same split as MoveToBeginning: only non-onboarding cards with onboarding enabled
            // take the custom path.
            if (!onboardingProvider.IsOnboardingEnabled ||onboardingProvider.IsOnboardingLorvino(lorvinoCardViewModel.LorvinoDescriptor))
            {
                base.InsertToBeginning(lorvinoCardViewModel);
                return;
            }

            // Check if the Lorvino needs to be added to view
            this.UpdateLorvinoCardVisibility(lorvinoCardViewModel);
            
            using (readerWriterLock.WriteLock())
            {
                // The added Lorvino is not an Onboarding one, so the target position
                // should be after all the Onboarding Lorvino.
                int targetIndex = GetOnboardingLorvinoCount();
                // Example: with two onboarding cards in front, the new card goes in at index 2.
                Insert(targetIndex, lorvinoCardViewModel);
            }
        }

        public override int AddLorvinoCard(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            // Only onboarding cards take this path; all other cards are placed by the base class.
            if (onboardingProvider.IsOnboardingEnabled && onboardingProvider.IsOnboardingLorvino(lorvinoCardViewModel.LorvinoDescriptor))
            {
                // Check if the Lorvino needs to be added to view
                this.UpdateLorvinoCardVisibility(lorvinoCardViewModel);
                
                using (readerWriterLock.WriteLock())
                {
                    // New Onboarding Lorvino card should appear on the very beginning of the collection
                    this.Insert(0, lorvinoCardViewModel);
                    // The returned value is the index where the card was inserted.
                    return 0;
                }
            }

            return base.AddLorvinoCard(lorvinoCardViewModel);
        }
        
        public override bool IsFirstLeftFromSecond(ILorvinoCardViewModel first, ILorvinoCardViewModel second)
        {
            // An onboarding card always sorts to the left, and if both cards are onboarding cards,
            // the first one is reported as left.
            if (onboardingProvider.IsOnboardingEnabled)
            {
                // Stateless sorting
                if (onboardingProvider.IsOnboardingLorvino(first.LorvinoDescriptor))
                {
                    return true;
                }
                if (onboardingProvider.IsOnboardingLorvino(second.LorvinoDescriptor))
                {
                    return false;
                }   
            }
            // Default sorting logic
            return base.IsFirstLeftFromSecond(first, second);
        }
        
        /// <returns>The onboarding lorvino count.</returns>
        private int GetOnboardingLorvinoCount()
        {
            // TakeWhile stops at the first non-onboarding card, so onboarding cards further back
            // are not counted; an empty collection gives 0.
            return
                this.Select(x => x.LorvinoDescriptor)
                    .TakeWhile(lorvinoDescriptor => onboardingProvider.IsOnboardingLorvino(lorvinoDescriptor))
                    .Count();
        }
    }
}
