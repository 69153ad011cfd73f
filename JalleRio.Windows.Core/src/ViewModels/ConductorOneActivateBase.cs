using System.Collections.Generic;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// Shows one of a fixed set of pages, chosen by a key; showing a page deactivates the one
    /// shown before (it is not closed and can be shown again).
    /// </summary>
    public abstract class ConductorOneActivateBase<TKey> : Conductor<IConductorItemViewModel>.Collection.OneActive
    {
        /// <summary>
        /// Shows the page registered under <paramref name="key"/>; throws KeyNotFoundException for an
        /// unknown key.
        /// </summary>
        public virtual void ShowViewModel(TKey key)
        {
            var viewModel = GetViewModels()[key];
            ActivateItemAsync(viewModel).Forget();
        }

        /// <summary>
        /// The pages this conductor can show, by key.
        /// </summary>
        protected abstract IDictionary<TKey, IConductorItemViewModel> GetViewModels();
    }
}
