using System;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The pages shown before sign-in.
    /// </summary>
    public interface IStartViewModel : IScreen, IDisposable
    {
        void NavigateToPricingPage();
    }
}
