using System;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The home screen shown after sign-in; it also filters the list.
    /// </summary>
    public interface IHomeViewModel : IScreen, IDisposable, IFilterViewModel
    {
        bool IsSidebarOpen { get; set; }

        IObservable<bool> IsSidebarOpenObservable { get; }

        bool IsWaitingForLogout { get; }

        void ShowSettings();

        void ActivateDefaultContentViewModel();

        void Logout();
    }
}
