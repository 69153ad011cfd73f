/*
 * Holds the card and parent folder name shown in a details view, and hands collaborator loading to
 * an injected toolbar view model. LoadLorvinoAsync sets the folder name and the card first,
 * raising change notifications for both, and then initializes the toolbar with the card's
 * descriptor. RefreshCollaboratorListAsync and Dispose forward to the same toolbar.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class LorvinoDetailsViewModel : ConductorItemBase, ILorvinoDetailsViewModel
    {
        private readonly ILorvinoDetailsCollaboratorToolbarViewModel lorvinoDetailsCollaboratorToolbarViewModel;
        private string parentFolderName;
        private ILorvinoCardViewModel lorvinoCardViewModel;

        public LorvinoDetailsViewModel(ILorvinoDetailsCollaboratorToolbarViewModel lorvinoDetailsCollaboratorToolbarViewModel)
        {
            this.lorvinoDetailsCollaboratorToolbarViewModel = lorvinoDetailsCollaboratorToolbarViewModel;
        }

        public ILorvinoCardViewModel LorvinoCardViewModel
        {
            get
            {
                return lorvinoCardViewModel;
            }
            private set
            {
                // For interface-typed values == compares references, so setting the same card
                // instance again raises no notification.
                if (lorvinoCardViewModel == value)
                {
                    return;
                }

                lorvinoCardViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        public ILorvinoDetailsCollaboratorToolbarViewModel LorvinoDetailsCollaboratorToolbarViewModel => lorvinoDetailsCollaboratorToolbarViewModel;

        public string ParentFolderName
        {
            get
            {
                return parentFolderName;
            }
            private set
            {
                // String == compares text, so an equal folder name raises no notification.
                if (parentFolderName == value)
                {
                    return;
                }

                parentFolderName = value;
                NotifyOfPropertyChange();
            }
        }

        public async Task LoadLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel, string parentFolderName)
        {
            // Both properties are set before the toolbar is awaited, so the view can show the
            // folder and card while collaborators are still loading; a null card throws on the
            // next await only after these assignments.
            ParentFolderName = parentFolderName;
            LorvinoCardViewModel = lorvinoCardViewModel;

            await lorvinoDetailsCollaboratorToolbarViewModel.InitializeAsync(lorvinoCardViewModel.LorvinoDescriptor);
        }

        public async Task RefreshCollaboratorListAsync()
        {
            await lorvinoDetailsCollaboratorToolbarViewModel.LoadCollaboratorListAsync();
        }

        /// <summary>
        /// Only the toolbar is disposed here; the card passed to LoadLorvinoAsync is not.
        /// </summary>
        public void Dispose()
        {
            lorvinoDetailsCollaboratorToolbarViewModel.Dispose();
        }

        /// <summary>
        /// Reads and writes go through the current card, so using this before LoadLorvinoAsync
        /// throws NullReferenceException; setting it does not update the descriptor the toolbar was
        /// initialized with.
        /// </summary>
        public LorvinoDescriptor LorvinoDescriptor
        {
            get { return LorvinoCardViewModel.LorvinoDescriptor; }
            set { LorvinoCardViewModel.LorvinoDescriptor = value; }
        }
    }
}
