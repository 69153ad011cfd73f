/*
 * Caliburn details screen for one lorvino card, and disposable. LoadLorvinoAsync takes the card
 * and its parent folder name, and RefreshCollaboratorListAsync is a separate asynchronous refresh.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface ILorvinoDetailsViewModel : IScreen, IConductorItemViewModel, ILorvinoDescriptorContainer, IDisposable
    {
        ILorvinoCardViewModel LorvinoCardViewModel { get;  }

        ILorvinoDetailsCollaboratorToolbarViewModel LorvinoDetailsCollaboratorToolbarViewModel { get;}

        string ParentFolderName { get; }
        
        Task LoadLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel, string parentFolderName);

        Task RefreshCollaboratorListAsync();
    }
}
