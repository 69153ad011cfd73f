/*
 * Media conversion modes; NONE is an alias of NO_CONVERSION, value 0.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum ConversionRequirement
    {
        NO_CONVERSION,
        CONVERSION_RESULT_REQUIRED,
        LAZY_CONVERSION,
        NONE = NO_CONVERSION,
    }
}
