/*
 * Three-way portable check result; Compatible is 0, so a default value reads as compatible.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchPortableCompatibilityCheckResult
    {
        Compatible,
        HasUnknownElements,
        Failure
    }
}
