using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utilities
{
    /// <summary>
    /// Creates view models from the container, so each gets its registered dependencies.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory
    {
        public TViewModel Create<TViewModel>()
        {
            return IoC.Get<TViewModel>();
        }
    }
}
