using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// Base of the home screen view (presentation list with the filter sidebar).
    /// </summary>
    public class HomeView : UserControl
    {
        /// <summary>
        /// Height of one row of the home screen's menu; content below the menu starts this far down.
        /// </summary>
        public const double MenuItemHeight = 48d;

        /// <summary>
        /// Width of the closed sidebar: nothing of it shows.
        /// </summary>
        protected const double SidebarClosedWidth = 0d;
    }
}
