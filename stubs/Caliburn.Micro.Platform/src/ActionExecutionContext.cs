// Stand-in for the WPF platform part of Caliburn.Micro (not served here): what a convention action was raised from and is about to call.
using System.Windows;

namespace Caliburn.Micro
{
    public class ActionExecutionContext
    {
        /// <summary>
        /// The element that raised the action.
        /// </summary>
        public FrameworkElement Source { get; set; }

        /// <summary>
        /// The view whose convention bound the action.
        /// </summary>
        public DependencyObject View { get; set; }
    }
}
