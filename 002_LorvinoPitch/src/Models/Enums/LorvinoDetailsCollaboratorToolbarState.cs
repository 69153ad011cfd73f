/*
 * Collaborator toolbar states: Loading (0), Loaded (1), Error (2).
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum LorvinoDetailsCollaboratorToolbarState
    {
        Loading,
        Loaded,
        Error
    }
}
