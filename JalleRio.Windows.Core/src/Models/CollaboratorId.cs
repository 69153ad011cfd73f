namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// The backend's user id of a collaborator, where the share service reported one.
    /// </summary>
    public sealed class CollaboratorId
    {
        public CollaboratorId(long value)
        {
            Value = value;
        }

        public long Value { get; }

        /// <summary>
        /// Backend user ids are positive.
        /// </summary>
        public bool IsValid => Value > 0;
    }
}
