using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// One row of a presentation's collaborator list: a person with a role, who may still be
    /// being invited.
    /// </summary>
    public class LorvinoCollaboratorItem : PropertyChangedBase
    {
        private string firstName;
        private string lastName;
        private string name;
        private ContributionType contributionType;
        private bool isLorvinoUser;
        private bool isInProgress;
        private I18nString errorMessage;

        /// <summary>
        /// A row for someone the share service lists as a collaborator already.
        /// </summary>
        public LorvinoCollaboratorItem(ICollaboratorListViewModel collaboratorListViewModel, PitchLorvinoCollaborator collaborator)
        {
            CollaboratorListViewModel = collaboratorListViewModel;
            Email = collaborator.Email;
            firstName = collaborator.FirstName;
            lastName = collaborator.LastName;
            name = collaborator.Name;
            IsOwner = collaborator.IsOwner;
            IsCurrentUser = collaborator.IsCurrentUser;
            contributionType = ContributionTypeHelper.GetContributionType(collaborator.IsOwner || collaborator.CanEdit, collaborator.CanComment);
            isLorvinoUser = true;
        }

        /// <summary>
        /// A row for someone being invited by e-mail; it stays in progress until the service
        /// answers.
        /// </summary>
        public LorvinoCollaboratorItem(ICollaboratorListViewModel collaboratorListViewModel, string email, ContributionType contributionType)
        {
            CollaboratorListViewModel = collaboratorListViewModel;
            Email = email;
            this.contributionType = contributionType;
            isInProgress = true;
        }

        /// <summary>
        /// The list the row belongs to, which carries out the row's actions.
        /// </summary>
        public ICollaboratorListViewModel CollaboratorListViewModel { get; }

        public string Email { get; }

        /// <summary>
        /// Null while the backend id is not known (e.g. during an invitation).
        /// </summary>
        public CollaboratorId Id { get; set; }

        public bool IsOwner { get; }

        public bool IsCurrentUser { get; }

        public string FirstName
        {
            get => firstName;
            set => Set(ref firstName, value);
        }

        public string LastName
        {
            get => lastName;
            set => Set(ref lastName, value);
        }

        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public ContributionType ContributionType
        {
            get => contributionType;
            set => Set(ref contributionType, value);
        }

        /// <summary>
        /// False when the invited address belongs to no user of the product.
        /// </summary>
        public bool IsLorvinoUser
        {
            get => isLorvinoUser;
            set => Set(ref isLorvinoUser, value);
        }

        /// <summary>
        /// True while a service call about this person runs.
        /// </summary>
        public bool IsInProgress
        {
            get => isInProgress;
            set => Set(ref isInProgress, value);
        }

        /// <summary>
        /// The message shown on the row; null when there is none.
        /// </summary>
        public I18nString ErrorMessage
        {
            get => errorMessage;
            set => Set(ref errorMessage, value);
        }
    }
}
