using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Sync.CreationArgs
{
    /// <summary>
    /// What a download command is made for.
    /// </summary>
    public class DownloadCommandCreationArgs
    {
        public DownloadCommandCreationArgs(LorvinoDescriptor lorvinoDescriptor)
        {
            LorvinoDescriptor = lorvinoDescriptor;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }
    }
}
