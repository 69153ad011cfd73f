using System.Windows;
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Utils.UI
{
    /// <summary>
    /// The container of one presentation card in a <see cref="UserControls.LorvinoListBox"/>; its
    /// DataContext is the card's view model.
    /// </summary>
    public class CustomLorvinoCard : ListBoxItem
    {
        /// <summary>
        /// True when the card is shown and lies inside the container's bounds (the container being
        /// one of its ancestors, e.g. the scrolling list). With <paramref name="includeHalfVisible"/>
        /// a card at least half inside counts too.
        /// </summary>
        public bool IsVisibleInContainer(FrameworkElement container, bool includeHalfVisible = false)
        {
            if (!IsVisible || container == null || !container.IsAncestorOf(this) || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return false;
            }

            var bounds = TransformToAncestor(container).TransformBounds(new Rect(0, 0, ActualWidth, ActualHeight));
            var visiblePart = Rect.Intersect(new Rect(0, 0, container.ActualWidth, container.ActualHeight), bounds);
            if (visiblePart.IsEmpty)
            {
                return false;
            }

            var visibleShare = visiblePart.Width * visiblePart.Height / (bounds.Width * bounds.Height);
            return includeHalfVisible ? visibleShare >= 0.5 : visibleShare >= 0.999;
        }
    }
}
