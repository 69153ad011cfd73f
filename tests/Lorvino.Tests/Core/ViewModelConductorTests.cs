/*
 * Drives a one-active-item conductor keyed by an enum through activation, switching, re-showing, a
 * missing key and closing. Recorded pages log each deactivation's close flag, which shows whether
 * a page was closed or only set aside. The order matters: the first page is shown before the
 * conductor is activated, and the close checks run after both pages have been active.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class ViewModelConductorTests
    {
        private enum Page
        {
            First,
            Second,
            /// <summary>
            /// Missing has no entry in the dictionary, so showing it must throw
            /// KeyNotFoundException.
            /// </summary>
            Missing
        }

        [Fact]
        public async Task ShownPageIsTheOnlyActiveOneAndThePreviousIsDeactivatedNotClosed()
        {
            var first = new FakePage();
            var second = new FakePage();
            var conductor = new Pages(new Dictionary<Page, IConductorItemViewModel> { { Page.First, first }, { Page.Second, second } });

            // Shown before the conductor is active: chosen, but activated with the conductor.
            conductor.ShowViewModel(Page.First);
            Assert.Same(first, conductor.ActiveItem);
            Assert.False(first.IsActive);
            await ((IActivate)conductor).ActivateAsync();
            Assert.True(first.IsActive);

            conductor.ShowViewModel(Page.Second);
            Assert.True(second.IsActive);
            Assert.False(first.IsActive);
            // A single deactivation with close false means the first page was set aside, not
            // closed, which is why it can be shown again below.
            Assert.Equal(new[] { false }, first.Deactivations);

            // A page shown before can be shown again.
            conductor.ShowViewModel(Page.First);
            Assert.True(first.IsActive);
            Assert.Throws<KeyNotFoundException>(() => conductor.ShowViewModel(Page.Missing));

            // Closing the conductor closes its pages, unless the active page refuses.
            first.Refuses = true;
            // CanCloseAsync consults the active page; while that page refuses, the conductor
            // reports that it cannot close.
            Assert.False(await conductor.CanCloseAsync());
            first.Refuses = false;
            Assert.True(await conductor.CanCloseAsync());
            await ((IDeactivate)conductor).DeactivateAsync(true);
            // Deactivating the conductor with close true must reach the active page as a closing
            // deactivation, so the last recorded flag is true.
            Assert.Equal(true, first.Deactivations[first.Deactivations.Count - 1]);
        }

        /// <summary>
        /// The conductor gets its pages only through GetViewModels, so this subclass returns the
        /// dictionary it was given.
        /// </summary>
        private class Pages : ConductorOneActivateBase<Page>
        {
            private readonly IDictionary<Page, IConductorItemViewModel> pages;

            public Pages(IDictionary<Page, IConductorItemViewModel> pages)
            {
                this.pages = pages;
            }

            protected override IDictionary<Page, IConductorItemViewModel> GetViewModels() => pages;
        }
    }
}
