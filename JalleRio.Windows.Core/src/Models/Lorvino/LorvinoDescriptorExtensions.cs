using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    public static class LorvinoDescriptorExtensions
    {
        /// <summary>
        /// True while the presentation exists only on this computer: it has no online id yet.
        /// </summary>
        public static bool IsCurrentlyLocal(this LorvinoDescriptor lorvinoDescriptor)
        {
            return !lorvinoDescriptor.Oid.IsValid();
        }

        /// <summary>
        /// Takes the online copy's modification time as the last modification, when the online
        /// list reported one; otherwise leaves the descriptor as it is.
        /// </summary>
        public static void UpdateLastModifiedAtFromOnlineIfExist(this LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor.OnlineLastModifiedAt.HasValue)
            {
                lorvinoDescriptor.LastModifiedAt = lorvinoDescriptor.OnlineLastModifiedAt.Value;
            }
        }
    }
}
