/*
 * Supplies the localized label for the presenter view button and announces a change to Text
 * whenever the culture changes. The view model also registers itself with the coordinator for
 * application closing. Dispose releases the culture subscription and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;


namespace Lorvino.Pitch.ViewModels
{
    public class PresenterViewOptionViewModel : ViewModelBase, IPresenterViewOptionViewModel, IDisposable
    {
        private readonly ITranslationManager translationManager;
        private readonly ILocalizationManager localizationManager;
        private readonly ILocalCancellationCoordinator cancellationCoordinatorForExit;

        private List<IDisposable> subscriptions;

        public PresenterViewOptionViewModel(
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory)
        {
            this.translationManager = translationManager;
            this.localizationManager = localizationManager;
            // The coordinator is requested for the ApplicationClosing reason, and this instance is
            // registered with it only after the subscription exists.
            cancellationCoordinatorForExit = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.ApplicationClosing);
            subscriptions = new List<IDisposable>
            {
                localizationManager.CultureChanged.NotifyPropertyChanges(this, () => Text)
            };
            cancellationCoordinatorForExit.Register(this);
        }

        /// <summary>
        /// The translation is looked up on every read, so bindings refreshed by the culture
        /// notification get the new language.
        /// </summary>
        public string Text => translationManager.GetTranslation("PresenterViewButton");

        public void Dispose()
        {
            subscriptions.DisposeAll();
            // Clearing after DisposeAll leaves nothing in the list, so a second Dispose call
            // disposes nothing again.
            subscriptions.Clear();
        }
    }
}
