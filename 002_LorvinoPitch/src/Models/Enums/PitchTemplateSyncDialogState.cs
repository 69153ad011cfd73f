/*
 * Template sync dialog states, numbered 0 through 3 in declaration order.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchTemplateSyncDialogState
    {
        NewTemplatesAvailable,
        SyncingTemplates,
        Success,
        SyncingTemplatesFailed
    }
}
