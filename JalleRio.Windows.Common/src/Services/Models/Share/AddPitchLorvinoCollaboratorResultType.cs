using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// The outcome of adding a collaborator or changing their role. Every member carries the status
    /// it is logged with.
    /// </summary>
    public enum AddPitchLorvinoCollaboratorResultType
    {
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Success)]
        Success,

        /// <summary>
        /// The e-mail address belongs to no Lorvino user.
        /// </summary>
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Failed)]
        UserNotLorvinoUser,

        /// <summary>
        /// The invited user's licence does not allow the role.
        /// </summary>
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Failed)]
        NoProPermission,

        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Failed)]
        UnknownError
    }
}
