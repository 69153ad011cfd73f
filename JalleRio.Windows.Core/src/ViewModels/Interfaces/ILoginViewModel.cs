using System;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The sign-in page.
    /// </summary>
    public interface ILoginViewModel : IConductorItemViewModel, IDisposable
    {
        void NavigateToPricingPage();
    }
}
