/*
 * Adds a per-card coedit session state to the shared card store, kept in a syncinfo.json file
 * under the card's files root. The file is read and written through the robust file manager's
 * exclusive text calls. Descriptor saves and session-state saves are chained in a fixed order,
 * descriptor first, and the combined result reports which step failed. Several entry points write
 * a default state built from the descriptor's hash, while a reset writes an empty state and
 * retries once after deleting the file. New local cards get a generated lid and a descriptor from
 * the factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoStore : LorvinoStore, IPitchLorvinoStore
    {
        /// <summary>
        /// The same file name is used for every card; only the folder, chosen from the lid in
        /// GetLorvinoCoeditSessionStateFilePath, differs.
        /// </summary>
        private const string LorvinoCoeditSessionStateFileName = "syncinfo.json";

        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IRobustFileManager robustFileManager;
        private readonly ILorvinoDescriptorFactory lorvinoDescriptorFactory;

        public PitchLorvinoStore(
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
            : base(
                productCapabilities,
                fileManager,
                serializationHelper,
                pdomServiceProvider,
                mediaManager,
                userStoragePathProvider,
                thumbnailImageCache,
                structuredLogging,
                keyGenerator,
                robustFileManager,
                diagnosticsLoggingHelper,
                lorvinoDescriptorFactory)
        {
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.pdomServiceProvider = pdomServiceProvider;
            this.userStoragePathProvider = userStoragePathProvider;
            this.robustFileManager = robustFileManager;
            this.lorvinoDescriptorFactory = lorvinoDescriptorFactory;
        }

        public override async Task<LorvinoDescriptor> CreateNewLocalLorvino()
        {
            // The lid comes from the base generator and is handed to the factory, which builds a
            // local descriptor for it.
            var lorvinoLid = GenerateNewUniqueLid();
            var lorvinoDescriptor = lorvinoDescriptorFactory.CreateLocal(lorvinoLid);

            var changesSaved = await AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
            // A failed add-and-save returns null instead of the descriptor, so callers must check
            // for null.
            if (!changesSaved)
            {
                return null;
            }

            return lorvinoDescriptor;
        }

        public override string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity>
            mediaEntities)
        {
            // Only the Xml of the result returned by the pdom service provider is kept.
            return pdomServiceProvider.UpdateUploadedMediaEntities(lorvinoXml, mediaEntities).Xml;
        }

        public override Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath)
        {
            // Returns an already completed task; this store does no work before a descriptor is
            // loaded.
            return Task.FromResult(true);
        }

        public virtual async Task<PitchSaveLorvinoDataResult> SaveLorvinoDescriptorAndCoeditSessionStateAsync(
            LorvinoDescriptor lorvinoDescriptor, PitchLorvinoCoeditSessionState coeditSessionState)
        {
            // The descriptor is saved first, and if that fails the session state is not written at
            // all.
            if (!await SaveLorvinoDescriptorAsync(lorvinoDescriptor))
            {
                return PitchSaveLorvinoDataResult.SaveLorvinoDescriptorFailed;
            }

            // Reached only after the descriptor save succeeded, so
            // SaveLorvinoCoeditSessionStateFailed means the descriptor was saved but its session
            // state was not.
            if (!await SaveLorvinoCoeditSessionStateAsync(lorvinoDescriptor.Lid, coeditSessionState))
            {
                return PitchSaveLorvinoDataResult.SaveLorvinoCoeditSessionStateFailed;
            }

            return PitchSaveLorvinoDataResult.Success;
        }

        public async Task<bool> AddLorvinoDescriptorWithDefaultCoeditSessionStateAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            if (!await AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor))
            {
                return false;
            }

            // The default state is built from the descriptor's current hash; false here means the
            // descriptor was added but the state file was not written.
            return await SaveLorvinoCoeditSessionStateAsync(lorvinoDescriptor.Lid,
                PitchLorvinoCoeditSessionState.CreateDefault(lorvinoDescriptor.Hash));
        }

        public async Task<bool> SaveLorvinoDescriptorWithDefaultCoeditSessionStateAsync(
            LorvinoDescriptor lorvinoDescriptor)
        {
            var resultSave = await SaveLorvinoDescriptorAndCoeditSessionStateAsync(lorvinoDescriptor,
                PitchLorvinoCoeditSessionState.CreateDefault(lorvinoDescriptor.Hash));

            // Collapses the three-way result to a bool, so callers cannot tell which of the two
            // saves failed.
            return resultSave == PitchSaveLorvinoDataResult.Success;
        }

        public virtual async Task<PitchLorvinoCoeditSessionState> GetLorvinoCoeditSessionStateAsync(Lid lid)
        {
            var json = await robustFileManager.ReadTextExclusivelyAsync(
                GetLorvinoCoeditSessionStateFilePath(lid));
            // A null or empty read yields null rather than a default state, so callers must handle
            // a missing state.
            return string.IsNullOrEmpty(json)
                ? null
                : serializationHelper.Deserialize<PitchLorvinoCoeditSessionState>(json);
        }

        public virtual string GetLorvinoCoeditSessionStateFilePath(Lid lid)
        {
            // Example: with a files root R for the lid, the result is R combined with
            // syncinfo.json.
            return Path.Combine(
                userStoragePathProvider.GetLorvinoFilesRootPath(lid),
                LorvinoCoeditSessionStateFileName);
        }

        public virtual async Task<bool> SaveLorvinoCoeditSessionStateAsync(Lid lid,
            PitchLorvinoCoeditSessionState coeditSessionState)
        {
            var json = serializationHelper.Serialize(coeditSessionState);
            // A null serialization result counts as failure, and nothing is written.
            if (json == null)
            {
                return false;
            }

            var path = GetLorvinoCoeditSessionStateFilePath(lid);

            return await robustFileManager.WriteTextFileExclusivelyAsync(path, json);
        }

        public async Task<bool> ResetLorvinoCoeditSessionStateAsync(Lid lid)
        {
            // All three fields are cleared: no local changes, no sync info and no content hash.
            var resetSessionState = new PitchLorvinoCoeditSessionState
            {
                ContainsLocalChanges = false,
                SyncInfo = null,
                ContentHash = null
            };
            
            var isSaved = await SaveLorvinoCoeditSessionStateAsync(lid, resetSessionState);
            if (!isSaved)
            {
                // Some file manipulating software (such as antivirus) may hold the coedit session file open which causes read/write exceptions
                // In that case we try to delete it and then save a new one
                var path = GetLorvinoCoeditSessionStateFilePath(lid);
                // The file is deleted only after the first save failed, and the second save below
                // is the last attempt; its result is returned as is.
                fileManager.DeleteFile(path);

                isSaved = await SaveLorvinoCoeditSessionStateAsync(lid, resetSessionState);
            }

            return isSaved;
        }

        public async Task UpdateHashInLorvinoCoeditSessionStateAsync(Lid lid, string hash)
        {
            // Every exception is caught and discarded, and the save results are ignored, so this
            // method gives no sign of whether the hash was stored.
            try
            {
                var sessionState = await GetLorvinoCoeditSessionStateAsync(lid);
                // A new default state with the given hash is written only when nothing was read
                // and the file does not exist; both conditions must hold.
                if (sessionState == null && !fileManager.FileExistsWithExceptions(GetLorvinoCoeditSessionStateFilePath(lid)))
                {
                    await SaveLorvinoCoeditSessionStateAsync(
                        lid,
                        PitchLorvinoCoeditSessionState.CreateDefault(
                            hash));
                }
                else
                {
                    // Only ContentHash changes; the other fields read from the file are saved back
                    // as they were.
                    sessionState.ContentHash = hash;
                    await SaveLorvinoCoeditSessionStateAsync(lid, sessionState);
                }
            }
            catch
            {
            }
        }
    }
}
