using System;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The home screen shown after sign-in; it also filters the list and shows its counts.
    /// </summary>
    public interface IHomeViewModel : IScreen, IDisposable, IFilterViewModel, ISyncedLorvinoCountDisplayer, ILocalLorvinoCountDisplayer
    {
        bool IsSidebarOpen { get; set; }

        IObservable<bool> IsSidebarOpenObservable { get; }

        bool IsWaitingForLogout { get; }

        void ShowSettings();

        void ActivateDefaultContentViewModel();

        void Logout();
    }
}
