namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The local (desktop) id of a lorvino, which names its folder in the user's storage.
    /// </summary>
    public sealed class Lid : Identifier
    {
        private Lid(string value) : base(value)
        {
        }

        public static Lid Create(string value)
        {
            return new Lid(value);
        }
    }
}
