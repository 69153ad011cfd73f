/*
 * Compatibility check codes: 1 and 0 answer whether unknown elements exist, and every failure is
 * negative, so the sign alone separates an answer from a failure.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum CheckLorvinoXmlCompatibilityResult
    {
        HasUnknownElementsTrue = 1,
        HasUnknownElementsFalse = 0,

        FoundationInitFailed = -1,
        LoadFromFileThrewException = -2,
        LoadFromFileReturnedNullPtr = -3,
        HasUnknownElementsThrewException = -4,

        X86SurrogateReturnedInvalidResult = -5
    }
}
