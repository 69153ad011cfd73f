namespace JalleRio.Windows.Common.Models
{
    public static class IdentifierExtensions
    {
        /// <summary>
        /// False for a missing identifier as well as for one with an empty value, so it can be
        /// called on a descriptor's Oid before the presentation has one.
        /// </summary>
        public static bool IsValid(this Identifier identifier)
        {
            return !ReferenceEquals(identifier, null) && !string.IsNullOrWhiteSpace(identifier.Value);
        }
    }
}
