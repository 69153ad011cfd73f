/*
 * Keeps the home screen's presentation cards in one observable list, newest-modified first, and
 * keeps each card's IsVisible in step with the current filter. Every add, move, lookup and filter
 * pass runs under the write lock of the injected reader-writer lock. A card's visibility is
 * computed before it is inserted, and each filter change re-evaluates every card. The explicit
 * interface lookups let the same list answer by Lid or Oid and return the card cast to the status
 * view model type requested, or null when none matches or the card lacks that type.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The presentation cards of the home screen, most recently modified first, changed under a
    /// write lock. Each card is shown or hidden by the current filter, again on each filter change.
    /// </summary>
    public abstract class SynchronizedLorvinoCardViewModelCollection : BindableCollection<ILorvinoCardViewModel>,
        ISynchronizedLorvinoCardViewModelCollection, IDisposable
    {
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly IReaderWriterLock readerWriterLock;
        private readonly IDisposable filterSubscription;

        protected SynchronizedLorvinoCardViewModelCollection(
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            ILorvinoFilterProvider lorvinoFilterProvider,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            IReaderWriterLock readerWriterLock,
            IProductCapabilities productCapabilities)
        {
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.readerWriterLock = readerWriterLock;
            // Held until Dispose, so each filter change re-runs the visibility pass over every
            // card until then.
            filterSubscription = lorvinoFilterProvider.FilterChanged.Subscribe(_ => UpdateAllLorvinoCardVisibility());
        }

        public virtual int AddLorvinoCard(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            // Visibility is set before the lock is taken, so the card enters the list already
            // shown or hidden.
            UpdateLorvinoCardVisibility(lorvinoCardViewModel);
            using (readerWriterLock.WriteLock())
            {
                var index = 0;
                // Walks from the front until the new card sorts before the card at index. For
                // example, with times 10:00, 09:00 and 08:00 and a new 09:00 card, 09:00 >= 10:00
                // fails and 09:00 >= 09:00 holds, so the card goes to index 1, ahead of the equal
                // card. When no card qualifies, it goes to the end.
                while (index < Count && !IsFirstLeftFromSecond(lorvinoCardViewModel, this[index]))
                {
                    index++;
                }

                Insert(index, lorvinoCardViewModel);
                // The returned position is the one at insertion time, taken inside the lock.
                return index;
            }
        }

        public virtual void InsertToBeginning(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            UpdateLorvinoCardVisibility(lorvinoCardViewModel);
            using (readerWriterLock.WriteLock())
            {
                // Skips the date ordering that AddLorvinoCard applies.
                Insert(0, lorvinoCardViewModel);
            }
        }

        public virtual void MoveToBeginning(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            using (readerWriterLock.WriteLock())
            {
                var index = IndexOf(lorvinoCardViewModel);
                // Index 0 is already first and -1 means the card is not in the list; both leave
                // the list unchanged.
                if (index > 0)
                {
                    Move(index, 0);
                }
            }
        }

        /// <summary>
        /// The more recently modified presentation goes first.
        /// </summary>
        public virtual bool IsFirstLeftFromSecond(ILorvinoCardViewModel first, ILorvinoCardViewModel second)
        {
            // Ties count as first, which places a new card ahead of existing cards with the same
            // time.
            return first.LorvinoDescriptor.LastModifiedAtUtc >= second.LorvinoDescriptor.LastModifiedAtUtc;
        }

        public void UpdateLorvinoCardVisibility(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            lorvinoCardViewModel.IsVisible = lorvinoDescriptorFilter.IsLorvinoVisible(lorvinoCardViewModel.LorvinoDescriptor, lorvinoFilterProvider.CurrentFilter);
        }

        ILorvinoCardViewModel ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Lid>.GetViewModel(Lid key)
        {
            // Returns the first match, or null when no card has that Lid.
            return Find(card => card.LorvinoDescriptor.Lid == key);
        }

        ILorvinoCardViewModel ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Oid>.GetViewModel(Oid key)
        {
            return Find(card => card.LorvinoDescriptor.Oid == key);
        }

        IExportStatusViewModel ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid>.GetViewModel(Lid key)
        {
            // The as-cast gives null when the card found does not implement the export status view
            // model.
            return Find(card => card.LorvinoDescriptor.Lid == key) as IExportStatusViewModel;
        }

        IPresentationStatusViewModel ILorvinoStatusViewModelGetter<IPresentationStatusViewModel, Oid>.GetViewModel(Oid key)
        {
            return Find(card => card.LorvinoDescriptor.Oid == key) as IPresentationStatusViewModel;
        }

        public void Dispose()
        {
            filterSubscription.Dispose();
        }

        private ILorvinoCardViewModel Find(Func<ILorvinoCardViewModel, bool> predicate)
        {
            using (readerWriterLock.WriteLock())
            {
                return this.FirstOrDefault(predicate);
            }
        }

        private void UpdateAllLorvinoCardVisibility()
        {
            using (readerWriterLock.WriteLock())
            {
                foreach (var card in this)
                {
                    UpdateLorvinoCardVisibility(card);
                }
            }
        }
    }
}
