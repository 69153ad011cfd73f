namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The online id of a lorvino; a lorvino that was never uploaded has none.
    /// </summary>
    public sealed class Oid : Identifier
    {
        private Oid(string value) : base(value)
        {
        }

        public static Oid Create(string value)
        {
            return new Oid(value);
        }
    }
}
