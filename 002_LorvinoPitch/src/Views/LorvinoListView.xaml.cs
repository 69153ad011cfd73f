/*
 * Keeps an onboarding popup, anchored to a card in the list, in place and shown only while that
 * card can be seen. When the popup loads, handlers are attached to the parent window and to the
 * card. Window moves and card resizes nudge the popup so it recomputes its position. Window
 * activation shows it again as non-topmost. Card visibility changes go to the card view model's
 * TargetVisible, and the unload handler removes all of these handlers. Scrolling the thumbnail
 * list also sets TargetVisible from how much of the card is in view. Both event paths share the
 * popup field.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvino.Pitch.UserControls;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Desktop.UserControls;
using JalleRio.Windows.Desktop.Utils.UI;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    ///     Interaction logic for LorvinoListView.xaml
    /// </summary>
    public partial class LorvinoListView : UserControl
    {
        /// <summary>
        /// Stays null until the popup's Loaded runs with a NonTopmostPopup; the scroll handler
        /// checks this before using it.
        /// </summary>
        private NonTopmostPopup onboardingPopup;

        public LorvinoListView()
        {
            this.InitializeComponent();
        }

        private void OnboardingLorvinoPopup_Loaded(object sender, RoutedEventArgs e)
        {
            this.onboardingPopup = sender as NonTopmostPopup;
            if (this.onboardingPopup == null)
                return;

            // Without a parent window no handlers are attached, so the popup will not follow
            // window moves or activation.
            var parentWindow = Window.GetWindow(this.onboardingPopup);
            if (parentWindow != null)
            {
                // Moving the offset by one and back forces the popup to recompute its place
                // without really moving it; for example, 20 becomes 21 and then 20 again.
                Action refreshPopupPosition = () =>
                {
                    var horizontalOffset = this.onboardingPopup.HorizontalOffset;
                    this.onboardingPopup.HorizontalOffset = horizontalOffset + 1;
                    this.onboardingPopup.HorizontalOffset = horizontalOffset;
                };

                EventHandler locationChanged = (_, __) => refreshPopupPosition();
                EventHandler activated = (_, __) =>
                {
                    // The popup is shown again only if it is already open, so activating the
                    // window never opens a closed popup.
                    if (this.onboardingPopup.IsOpen)
                        this.onboardingPopup.ShowNonTopmost();
                };
                SizeChangedEventHandler sizeChanged = (_, __) => refreshPopupPosition();
                // Passes the card's visibility to its view model, which decides whether the
                // popup shows. The cast assumes the card's DataContext is a
                // PitchOnboardingLorvinoCardViewModel.
                DependencyPropertyChangedEventHandler visibleChanged = (card, args) =>
                    (((FrameworkElement)card).DataContext as PitchOnboardingLorvinoCardViewModel).TargetVisible = (bool)args.NewValue;
                // If the placement target is not a CustomLorvinoCard, only the window handlers are
                // attached and card size or visibility changes are ignored.
                var lorvinoCard = this.onboardingPopup.PlacementTarget as CustomLorvinoCard;

                parentWindow.LocationChanged += locationChanged;
                parentWindow.Activated += activated;
                if (lorvinoCard != null)
                {
                    lorvinoCard.SizeChanged += sizeChanged;
                    lorvinoCard.IsVisibleChanged += visibleChanged;
                }

                // The handlers go when the popup unloads, so a later Loaded does not add a second
                // set and the window does not keep this view alive.
                RoutedEventHandler unloaded = null;
                unloaded = (popup, __) =>
                {
                    parentWindow.LocationChanged -= locationChanged;
                    parentWindow.Activated -= activated;
                    if (lorvinoCard != null)
                    {
                        lorvinoCard.SizeChanged -= sizeChanged;
                        lorvinoCard.IsVisibleChanged -= visibleChanged;
                    }

                    ((FrameworkElement)popup).Unloaded -= unloaded;
                };
                this.onboardingPopup.Unloaded += unloaded;
            }
        }

        private void LorvinoThumbnailItems_ScrollChanged(object sender, RoutedEventArgs e)
        {
            var parentScrollViewer = (FrameworkElement)sender;
            // Only a card that is currently visible is checked; hiding the card is already handled
            // by the IsVisibleChanged handler.
            if (this.onboardingPopup?.PlacementTarget is CustomLorvinoCard lorvinoCard && lorvinoCard.IsVisible)
            {
                // includeHalfVisible is passed as true, so a card only partly scrolled into view
                // can still count as visible.
                var targetVisible = lorvinoCard.IsVisibleInContainer(parentScrollViewer, includeHalfVisible: true);
                // TargetVisible is written only when it would change the popup's open state, not
                // on every scroll event.
                if (this.onboardingPopup.IsOpen != targetVisible)
                    (lorvinoCard.DataContext as PitchOnboardingLorvinoCardViewModel).TargetVisible = targetVisible;
            }
        }
    }
}
