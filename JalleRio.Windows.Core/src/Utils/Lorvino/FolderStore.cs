using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Which online presentation is in which of the user's folders. The backend offers no folder
    /// calls, so the membership is kept here: a presentation created in a folder
    /// (<see cref="LorvinoDescriptor.Fid"/>, stored with its descriptor) joins it by its online id
    /// once it is online.
    /// </summary>
    public class FolderStore : IFolderStore
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, HashSet<Oid>> folders = new Dictionary<string, HashSet<Oid>>();

        public Task AddLorvinoToFolderIfAssignedAsync(LorvinoDescriptor lorvinoDescriptor, CancellationToken cancellationToken)
        {
            var fid = lorvinoDescriptor?.Fid;
            if (string.IsNullOrEmpty(fid) || !lorvinoDescriptor.Oid.IsValid() || cancellationToken.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            lock (gate)
            {
                if (!folders.TryGetValue(fid, out var oids))
                {
                    folders[fid] = oids = new HashSet<Oid>();
                }

                oids.Add(lorvinoDescriptor.Oid);
            }

            return Task.CompletedTask;
        }

        public bool IsLorvinoInFolder(LorvinoDescriptor lorvinoDescriptor, string fid)
        {
            if (lorvinoDescriptor == null || string.IsNullOrEmpty(fid))
            {
                return false;
            }

            if (lorvinoDescriptor.Fid == fid)
            {
                return true;
            }

            lock (gate)
            {
                return lorvinoDescriptor.Oid.IsValid() && folders.TryGetValue(fid, out var oids) &&
                       oids.Contains(lorvinoDescriptor.Oid);
            }
        }
    }
}
