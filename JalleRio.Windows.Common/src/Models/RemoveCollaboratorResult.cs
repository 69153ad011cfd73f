using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The outcome of removing a collaborator. Every member carries the status it is logged with.
    /// </summary>
    public enum RemoveCollaboratorResult
    {
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Success)]
        Success,

        /// <summary>
        /// The user did not confirm the removal.
        /// </summary>
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Canceled)]
        Canceled,

        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Failed)]
        Failed
    }
}
