/*
 * Template dialog outcomes: Done is 0 and the default, ReloadEditor is 1.
 */
namespace Lorvino.Pitch.Models.TemplateUpdate
{
    public enum PitchTemplateDialogUserAction
    {
        Done,
        ReloadEditor
    }
}
