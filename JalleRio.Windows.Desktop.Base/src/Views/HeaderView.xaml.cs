/*
 * Moves keyboard focus to the SearchText box, selecting all its text, each time the
 * HeaderViewModel in the DataContext emits SearchFocusRequested.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Controls;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// Subscription to the current view model, replaced on every DataContext change.
        /// </summary>
        private IDisposable searchFocusSubscription;

        public HeaderView()
        {
            InitializeComponent();

            // Edit › Search asks the view model for the search box's focus.
            DataContextChanged += (sender, e) =>
            {
                // Disposing first stops a previous view model from moving the focus; a context
                // that is not a HeaderViewModel leaves the field null.
                searchFocusSubscription?.Dispose();
                // ObserveOn(Dispatcher) puts the handler on the UI thread, where Focus and
                // SelectAll must run.
                searchFocusSubscription = (e.NewValue as HeaderViewModel)?.SearchFocusRequested
                    .ObserveOn(Dispatcher)
                    .Subscribe(_ =>
                    {
                        SearchText.Focus();
                        SearchText.SelectAll();
                    });
            };
        }
    }
}
