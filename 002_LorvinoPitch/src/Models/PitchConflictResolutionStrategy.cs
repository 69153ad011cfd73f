/*
 * Conflict strategy; Cancel is 0, so a default value means cancel.
 */
namespace Lorvino.Pitch.Models
{
    public enum PitchConflictResolutionStrategy
    {
        Cancel,
        MakeACopy,
        DiscardLocalChanges,
        ResolveById,
        OverrideRemote,
        RefreshCremaUrl
    }
}
