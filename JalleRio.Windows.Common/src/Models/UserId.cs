using System.Globalization;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The backend's numeric user id, carried as its string form.
    /// </summary>
    public sealed class UserId : Identifier
    {
        private UserId(string value) : base(value)
        {
        }

        public int IntegerValue => int.Parse(Value, NumberStyles.None, CultureInfo.InvariantCulture);

        public static UserId Create(string value)
        {
            return new UserId(value);
        }
    }
}
