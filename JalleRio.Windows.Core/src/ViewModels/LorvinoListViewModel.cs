/*
 * Builds and owns the presentation cards of the home screen and keeps the empty-list message in
 * step with them. On first initialisation it adds a card for each descriptor from the local store,
 * then one for each from the remote loader. The authentication stream drives sign-out and
 * re-sign-in: a sign-out disposes and removes every card and marks the list signed out, and the
 * next result of another kind reloads both sources if the page is already initialised. Cards come
 * from the card factory, go into the shared collection, and are disposed whenever they leave it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels.Factory;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The home screen's default page: a card for each stored presentation and each of the user's
    /// online ones, shown or hidden by the current filter and search. Signing out drops the cards;
    /// the next sign-in lists the account then signed in.
    /// </summary>
    public class LorvinoListViewModel : ConductorItemBase, IDefaultContentViewModel, ILorvinoListViewModel, IDisposable
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IObjectFactory<ILorvinoCardViewModel, LorvinoCardViewModelCreationArgs> lorvinoCardFactory;
        private readonly ITranslationManager translationManager;
        private readonly RemoteLorvinoLoader remoteLorvinoLoader;
        private readonly IDisposable filterSubscription;
        private readonly IDisposable authenticationSubscription;
        /// <summary>
        /// Only a result that follows a sign-out reloads the cards; other results, such as one
        /// received when subscribing, leave the list alone.
        /// </summary>
        private bool isSignedOut;

        public LorvinoListViewModel(
            ILorvinoStore lorvinoStore,
            ISynchronizedLorvinoCardViewModelCollection lorvinoCards,
            IObjectFactory<ILorvinoCardViewModel, LorvinoCardViewModelCreationArgs> lorvinoCardFactory,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ITranslationManager translationManager,
            RemoteLorvinoLoader remoteLorvinoLoader,
            IUserAuthenticator userAuthenticator,
            ISchedulerHelper schedulerHelper)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoCardFactory = lorvinoCardFactory;
            this.translationManager = translationManager;
            this.remoteLorvinoLoader = remoteLorvinoLoader;
            LorvinoThumbnailItems = lorvinoCards;
            // Filter changes only re-raise the message text; that text is recomputed from the
            // cards' IsVisible values each time it is read.
            filterSubscription = lorvinoFilterProvider.FilterChanged.Subscribe(_ => NotifyOfPropertyChange(nameof(NoResultInAppMessageText)));
            // Handled on the UI scheduler because HandleAuthentication changes the bound card
            // collection.
            authenticationSubscription = userAuthenticator.AuthenticationResultCachedStream
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(HandleAuthentication);
        }

        public ISynchronizedLorvinoCardViewModelCollection LorvinoThumbnailItems { get; }

        /// <summary>
        /// The message shown when no card is shown; null while some are.
        /// </summary>
        public string NoResultInAppMessageText => LorvinoThumbnailItems.Any(card => card.IsVisible)
            ? null
            : translationManager.GetTranslation("NoResultInAppMessage");

        public ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor lorvinoDescriptor)
        {
            // Unlike AddCards, which appends through AddLorvinoCard, this puts the new card first
            // and returns it to the caller.
            var card = lorvinoCardFactory.Create(new LorvinoCardViewModelCreationArgs(lorvinoDescriptor));
            LorvinoThumbnailItems.InsertToBeginning(card);
            NotifyOfPropertyChange(nameof(NoResultInAppMessageText));
            return card;
        }

        public void RemoveLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            // Matched by Lid rather than by reference, so another descriptor object for the same
            // presentation still finds its card; only the first match is removed, and no match
            // does nothing.
            var card = LorvinoThumbnailItems.FirstOrDefault(candidate => candidate.LorvinoDescriptor.Lid == lorvinoDescriptor.Lid);
            if (card == null)
            {
                return;
            }

            LorvinoThumbnailItems.Remove(card);
            // Disposed after leaving the collection, which ends the card's subscriptions; the
            // descriptor passed in is not changed.
            card.Dispose();
            NotifyOfPropertyChange(nameof(NoResultInAppMessageText));
        }

        public void Dispose()
        {
            filterSubscription.Dispose();
            authenticationSubscription.Dispose();
            // The subscriptions end first, so no authentication or filter event can add cards or
            // raise changes while the cards are being disposed.
            RemoveCards();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // The base initialisation runs first; after this, cards are reloaded only on a sign-in
            // that follows a sign-out.
            await AddStoredAndOnlineCardsAsync();
        }

        /// <summary>
        /// After a sign-out, the next sign-in lists the new account's presentations, unless the
        /// list is first shown later, which lists them then.
        /// </summary>
        private void HandleAuthentication(AuthenticationResult authenticationResult)
        {
            // Example: signed in, then signed out, then signed in again; the sign-out clears the
            // cards and sets the flag, and the sign-in clears the flag and, if the page has been
            // initialised, reloads both sources.
            if (authenticationResult.AuthenticationEvent == AuthenticationEvent.UserLoggedOut)
            {
                isSignedOut = true;
                RemoveCards();
            }
            else if (isSignedOut)
            {
                isSignedOut = false;
                if (IsInitialized)
                {
                    // Started without awaiting, so the handler returns at once while the cards
                    // load.
                    AddStoredAndOnlineCardsAsync().Forget();
                }
            }
        }

        private async Task AddStoredAndOnlineCardsAsync()
        {
            // Each batch re-raises the message text, so the empty message can show after the
            // stored batch and disappear once the online batch arrives.
            AddCards(await lorvinoStore.LoadLorvinoDescriptorsAsync());

            // The online list comes later; the stored cards are shown meanwhile.
            AddCards(await remoteLorvinoLoader.LoadAsync());
        }

        private void AddCards(IEnumerable<LorvinoDescriptor> descriptors)
        {
            // Each descriptor gets a new card from the factory; the stored and online batches are
            // not merged here.
            foreach (var descriptor in descriptors)
            {
                LorvinoThumbnailItems.AddLorvinoCard(lorvinoCardFactory.Create(new LorvinoCardViewModelCreationArgs(descriptor)));
            }

            NotifyOfPropertyChange(nameof(NoResultInAppMessageText));
        }

        private void RemoveCards()
        {
            // ToList takes a snapshot, so the loop walks a copy while each card is disposed; Clear
            // then empties the collection in one step.
            foreach (var card in LorvinoThumbnailItems.ToList())
            {
                card.Dispose();
            }

            LorvinoThumbnailItems.Clear();
        }
    }
}
