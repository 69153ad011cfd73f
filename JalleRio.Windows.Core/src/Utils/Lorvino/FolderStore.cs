/*
 * Keeps two separate records: a map of folder id to folder name stored as JSON in the user's
 * content folder, and an in-memory map of folder id to the online ids of presentations assigned to
 * it. Writes to the file go through an async semaphore, and the in-memory sets are guarded by a
 * lock. Membership is kept only in memory, so it holds just what AddLorvinoToFolderIfAssignedAsync
 * has recorded on this instance. IsLorvinoInFolder checks the descriptor's own folder id first and
 * the recorded sets second.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Newtonsoft.Json;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Which online presentation is in which of the user's folders. The backend offers no folder
    /// calls, so the membership is kept here: a presentation created in a folder
    /// (<see cref="LorvinoDescriptor.Fid"/>, stored with its descriptor) joins it by its online id
    /// once it is online. The user's folders (name by id) are kept in a file of the user's
    /// content folder.
    /// </summary>
    public class FolderStore : IFolderStore
    {
        public const string FoldersFileName = "folders.json";

        /// <summary>
        /// Guards the membership dictionary and its sets; fileGate below guards the folders file
        /// instead.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Keyed by folder id; a HashSet makes it harmless to add the same online id more than
        /// once.
        /// </summary>
        private readonly Dictionary<string, HashSet<Oid>> folders = new Dictionary<string, HashSet<Oid>>();
        private readonly SemaphoreSlim fileGate = new SemaphoreSlim(1, 1);
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IRobustFileManager robustFileManager;

        public FolderStore(IUserStoragePathProvider userStoragePathProvider, IRobustFileManager robustFileManager)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.robustFileManager = robustFileManager;
        }

        private string FoldersFilePath => Path.Combine(userStoragePathProvider.GetPrezisContentPath(), FoldersFileName);

        public async Task<IReadOnlyDictionary<string, string>> LoadFoldersAsync()
        {
            // Gives an empty dictionary when the file is missing or empty.
            return await ReadFoldersAsync();
        }

        public async Task SaveFolderAsync(string fid, string folderName)
        {
            await fileGate.WaitAsync();
            try
            {
                // Reads, changes and writes inside the gate, so concurrent saves of different
                // folders all end up in the file; saving an existing id replaces its name.
                var stored = await ReadFoldersAsync();
                stored[fid] = folderName;
                await robustFileManager.WriteTextFileExclusivelyAsync(FoldersFilePath, JsonConvert.SerializeObject(stored));
            }
            finally
            {
                fileGate.Release();
            }
        }

        public Task AddLorvinoToFolderIfAssignedAsync(LorvinoDescriptor lorvinoDescriptor, CancellationToken cancellationToken)
        {
            var fid = lorvinoDescriptor?.Fid;
            // Nothing is recorded without a folder id or a valid online id, or when cancellation
            // was already requested; the token is checked only here because the rest of the work
            // is synchronous.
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

            // A match on the descriptor's own folder id counts even without a valid online id, so
            // a presentation that is not yet online still shows in the folder it was created in.
            if (lorvinoDescriptor.Fid == fid)
            {
                return true;
            }

            lock (gate)
            {
                // Otherwise membership needs a valid online id that
                // AddLorvinoToFolderIfAssignedAsync has recorded for this folder.
                return lorvinoDescriptor.Oid.IsValid() && folders.TryGetValue(fid, out var oids) &&
                       oids.Contains(lorvinoDescriptor.Oid);
            }
        }

        private async Task<Dictionary<string, string>> ReadFoldersAsync()
        {
            var json = await robustFileManager.ReadTextExclusivelyAsync(FoldersFilePath);
            return string.IsNullOrEmpty(json)
                ? new Dictionary<string, string>()
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }
    }
}
