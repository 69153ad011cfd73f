/*
 * Collaborator toolbar for one lorvino's details. InitializeAsync takes the descriptor and
 * LoadCollaboratorListAsync loads the observable Collaborators list. A state, an overflow count,
 * its visibility and a tooltip cover collaborators beyond those shown.
 */
using Caliburn.Micro;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using System;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface ILorvinoDetailsCollaboratorToolbarViewModel : IDisposable
    {        
        LorvinoDetailsCollaboratorToolbarState State { get; }

        IObservableCollection<string> Collaborators { get; }

        bool IsMoreCollaboratorsVisible { get; }

        int NumberOfMoreCollaborators { get; }

        LorvinoDescriptor LorvinoDescriptor { get; }

        Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor);

        Task LoadCollaboratorListAsync();

        string MoreCollaboratorsTooltip { get; }
    }
}
