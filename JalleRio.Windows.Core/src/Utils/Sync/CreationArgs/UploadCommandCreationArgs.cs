using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Sync.CreationArgs
{
    /// <summary>
    /// What an upload (sync) command is made for.
    /// </summary>
    public class UploadCommandCreationArgs
    {
        /// <param name="lorvinoDescriptor">The presentation to sync.</param>
        /// <param name="forceSynchronization">True to take the server's copy even where the merge
        /// would be skipped (the conflict resolution's choice).</param>
        public UploadCommandCreationArgs(LorvinoDescriptor lorvinoDescriptor, bool forceSynchronization = false)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            ForceSynchronization = forceSynchronization;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public bool ForceSynchronization { get; }
    }
}
