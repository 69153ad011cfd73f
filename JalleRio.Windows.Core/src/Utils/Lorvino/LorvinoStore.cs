using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Keeps the local presentations: one folder per presentation (named by the path provider from
    /// its Lid) holding the descriptor as JSON, the presentation xml, and the media and previews
    /// other parts put there. Loaded descriptors are kept in memory by Lid.
    /// </summary>
    public abstract class LorvinoStore : ILorvinoStore
    {
        public const string DescriptorFileName = "descriptor.json";
        public const string LorvinoXmlFileName = "lorvino.xml";
        private const int LidLength = 16;

        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IKeyGenerator keyGenerator;
        private readonly IRobustFileManager robustFileManager;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private ConcurrentDictionary<Lid, LorvinoDescriptor> descriptors = new ConcurrentDictionary<Lid, LorvinoDescriptor>();
        private readonly object loadGate = new object();
        private Task loading;

        protected LorvinoStore(
            IProductCapabilities productCapabilities,
            IFileManager fileManager,
            ISerializationHelper serializationHelper,
            IPdomServiceProvider pdomServiceProvider,
            IMediaManager mediaManager,
            IUserStoragePathProvider userStoragePathProvider,
            IThumbnailImageCache thumbnailImageCache,
            IStructuredLogging structuredLogging,
            IKeyGenerator keyGenerator,
            IRobustFileManager robustFileManager,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            ILorvinoDescriptorFactory lorvinoDescriptorFactory)
        {
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;
            this.keyGenerator = keyGenerator;
            this.robustFileManager = robustFileManager;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
        }

        /// <summary>
        /// The descriptors loaded or added so far.
        /// </summary>
        public IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors => descriptors.Values.ToList();

        public abstract Task<LorvinoDescriptor> CreateNewLocalLorvino();

        public abstract string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities);

        /// <summary>
        /// Called for each descriptor read from disk, before it joins the store.
        /// </summary>
        public abstract Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath);

        /// <summary>
        /// Reads the signed-in account's content folder once: a call made while it is read, or
        /// after, waits for that one load (a failed one is tried again) and gets every descriptor
        /// of the store.
        /// </summary>
        public virtual async Task<IReadOnlyList<LorvinoDescriptor>> LoadLorvinoDescriptorsAsync()
        {
            Task load;
            lock (loadGate)
            {
                if (loading == null || loading.IsFaulted)
                {
                    loading = ReadLorvinoDescriptorsAsync();
                }

                load = loading;
            }

            await load;
            return LorvinoDescriptors;
        }

        /// <summary>
        /// Forgets the descriptors and their load; a load still running fills the forgotten set.
        /// </summary>
        public virtual void UnloadLorvinoDescriptors()
        {
            lock (loadGate)
            {
                descriptors = new ConcurrentDictionary<Lid, LorvinoDescriptor>();
                loading = null;
            }
        }

        /// <summary>
        /// Reads every presentation folder of the content folder. A folder whose descriptor is
        /// missing or unreadable is skipped; a presentation already in the store keeps its
        /// descriptor.
        /// </summary>
        private async Task ReadLorvinoDescriptorsAsync()
        {
            var loaded = descriptors;
            var contentPath = userStoragePathProvider.GetPrezisContentPath();
            var folders = Directory.Exists(contentPath) ? Directory.GetDirectories(contentPath) : new string[0];
            foreach (var folder in folders)
            {
                var descriptor = await ReadLorvinoDescriptorAsync(Path.Combine(folder, DescriptorFileName));
                if (descriptor?.Lid == null || loaded.ContainsKey(descriptor.Lid))
                {
                    continue;
                }

                await BeforeLoadingLorvinoDescriptor(descriptor, folder);
                loaded.TryAdd(descriptor.Lid, descriptor);
            }
        }

        /// <summary>
        /// A random Lid that neither a stored descriptor nor a folder on disk uses yet.
        /// </summary>
        public virtual Lid GenerateNewUniqueLid()
        {
            while (true)
            {
                var lid = Lid.Create(keyGenerator.GenerateRandomKey(LidLength));
                if (!descriptors.ContainsKey(lid) && !Directory.Exists(userStoragePathProvider.GetLorvinoFilesRootPath(lid)))
                {
                    return lid;
                }
            }
        }

        /// <summary>
        /// Adds the descriptor to the store and writes it; on a failed write it is taken out again.
        /// </summary>
        public virtual async Task<bool> AddAndSaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            descriptors[lorvinoDescriptor.Lid] = lorvinoDescriptor;
            if (await SaveLorvinoDescriptorAsync(lorvinoDescriptor))
            {
                return true;
            }

            descriptors.TryRemove(lorvinoDescriptor.Lid, out _);
            return false;
        }

        /// <summary>
        /// Writes the descriptor; once written it is part of the store.
        /// </summary>
        public virtual async Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var json = serializationHelper.Serialize(lorvinoDescriptor);
            if (json == null)
            {
                return false;
            }

            if (!await robustFileManager.WriteTextFileExclusivelyAsync(GetLorvinoDescriptorFilePath(lorvinoDescriptor.Lid), json))
            {
                return false;
            }

            descriptors[lorvinoDescriptor.Lid] = lorvinoDescriptor;
            return true;
        }

        public virtual string GetLorvinoDescriptorFilePath(Lid lid)
        {
            return Path.Combine(userStoragePathProvider.GetLorvinoFilesRootPath(lid), DescriptorFileName);
        }

        public virtual string GetLorvinoXmlFilePath(Lid lid)
        {
            return Path.Combine(userStoragePathProvider.GetLorvinoFilesRootPath(lid), LorvinoXmlFileName);
        }

        /// <summary>
        /// Null when the presentation has no xml yet or it cannot be read.
        /// </summary>
        public virtual Task<string> GetLorvinoXmlContent(Lid lid)
        {
            return robustFileManager.ReadTextExclusivelyAsync(GetLorvinoXmlFilePath(lid));
        }

        public virtual Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml)
        {
            return robustFileManager.WriteTextFileExclusivelyAsync(GetLorvinoXmlFilePath(lid), lorvinoXml);
        }

        /// <summary>
        /// Takes the descriptor out of the store and deletes the presentation's folder with its
        /// xml, media and previews. False when the folder could not be deleted.
        /// </summary>
        public virtual Task<bool> DeleteLorvinoAsync(Lid lid)
        {
            descriptors.TryRemove(lid, out _);
            return Task.Run(() =>
            {
                var folder = userStoragePathProvider.GetLorvinoFilesRootPath(lid);
                try
                {
                    if (Directory.Exists(folder))
                    {
                        foreach (var file in fileManager.GetFilesRecursively(folder, "*"))
                        {
                            fileManager.DeleteFile(file);
                        }

                        Directory.Delete(folder, true);
                    }

                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    diagnosticsLoggingHelper.LogException(e);
                    return false;
                }
            });
        }

        /// <summary>
        /// Copies every subfolder of the source presentation's folder (media, previews) into the
        /// target's; its descriptor, xml and other top-level files are left behind.
        /// </summary>
        public virtual Task<bool> CopyLorvinoFilesAsync(Lid sourceLid, Lid targetLid)
        {
            return Task.Run(() =>
            {
                var sourceRoot = userStoragePathProvider.GetLorvinoFilesRootPath(sourceLid);
                var targetRoot = userStoragePathProvider.GetLorvinoFilesRootPath(targetLid);
                if (!Directory.Exists(sourceRoot))
                {
                    return true;
                }

                try
                {
                    foreach (var folder in Directory.GetDirectories(sourceRoot))
                    {
                        foreach (var file in fileManager.GetFilesRecursively(folder, "*"))
                        {
                            var target = Path.Combine(targetRoot, file.Substring(sourceRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            fileManager.CopyFile(file, target, true);
                        }
                    }

                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    diagnosticsLoggingHelper.LogException(e);
                    return false;
                }
            });
        }

        private async Task<LorvinoDescriptor> ReadLorvinoDescriptorAsync(string path)
        {
            var json = await robustFileManager.ReadTextExclusivelyAsync(path);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return serializationHelper.Deserialize<LorvinoDescriptor>(json);
            }
            catch (Exception e)
            {
                diagnosticsLoggingHelper.LogException(e);
                return null;
            }
        }
    }
}
