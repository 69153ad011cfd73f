/*
 * Lists a Lorvino's shareable links as detail view models and raises property changes.
 * InitializeAsync takes the descriptor and whether it shows in the editor, while CreateAsync takes
 * no arguments. The flags expose state for the view: loading, which actions are enabled, and which
 * error or offline message to show.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLinkListViewModel : INotifyPropertyChangedEx, IDisposable
    {
        bool Initializing { get; }

        bool IsCreateEnabled { get; }

        bool IsRevokeEnabled { get; }

        bool IsListEnabled { get; }

        bool HasError { get; }

        bool HasLinks { get; }

        bool OfflineMessageVisible { get; }

        bool FailedToRevokeMessageVisible { get; }

        bool FailedToDownloadMessageVisible { get; }

        IObservableCollection<IPitchLinkDetailsViewModel> Links { get; }
        
        Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditor);

        Task CreateAsync();
    }
}
