/*
 * Lists the values an entry's action field can take; the field is set once when the entry is
 * created and written as the member's name, so renaming a member changes the logged text.
 */
namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "action" field; the member name is what gets written.
    /// </summary>
    public enum ActionLogFieldValues
    {
        /// <summary>
        /// Undefined is value zero, so it is what an unset or default action holds.
        /// </summary>
        Undefined,
        Init,
        Initialize,
        Open,
        Show,
        View,
        Preview,
        Click,
        Clicked,
        Selected,
        Confirm,
        Yes,
        No,
        Done,
        Cancel,
        Close,
        Create,
        Copy,
        Edit,
        Save,
        Export,
        ExportPdf,
        CreatePdf,
        ShowInExplorer,
        ShowAnalytics,
        UserActionOpen,
        UserActionClick,
        UserActionClose,
        MakeACopyApproved,
        DiscardLocalChangesApproved,
        CollaboratorInvite,
        CollaboratorRemove,
        CollaboratorLevelChange,
        ExportPortableNotCompatible,
        ExportPortableCheckPdomFailed,
        MediaEntityConversionFailed,
        LorvinoLoading,
        /// <summary>
        /// Lower-case names with underscores are written exactly as spelled.
        /// </summary>
        pitch_save,
        template_sync_initiated,
        template_sync_activated,
        template_check_for_sync_initiated
    }
}
