/*
 * Portable export state; Loading is 0, so an unset value reads as Loading.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchExportPortableState
    {
        Loading,
        Incompatible,
        Export
    }
}
