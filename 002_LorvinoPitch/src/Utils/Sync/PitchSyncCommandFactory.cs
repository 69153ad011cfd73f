/*
 * Creates sync commands from a single object that implements two factory interfaces, one per
 * creation-argument type. Upload arguments produce a PitchSyncCommand and download arguments
 * produce a PitchDownloadCommand. Services are captured once in the constructor and passed to each
 * command this factory creates, so those commands share the same service instances. Only the
 * per-call values, the descriptor and, for uploads, the force flag, come from the arguments. Both
 * Create methods are explicit interface implementations, so a caller has to hold the factory as
 * the matching IObjectFactory type to reach them.
 */
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using Lorvino.Pitch.Interfaces.Lorvino;

namespace Lorvino.Pitch.Utils.Sync
{
    public class PitchSyncCommandFactory : IObjectFactory<ISyncCommand, UploadCommandCreationArgs>, IObjectFactory<ISyncCommand, DownloadCommandCreationArgs>
    {
        /// <summary>
        /// These fields are set once in the constructor and read by the Create methods, so every
        /// command built here gets the same service instances.
        /// </summary>
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly IPitchLorvinoStore lorvinoStore;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly IMediaManager mediaManager;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly IStructuredLogging structuredLogging;
        private readonly IMediaStore mediaStore;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly IPreviewUploaderService previewUploaderService;
        private readonly IMediaUploaderService mediaUploaderService;
        private readonly IFileManager fileManager;
        private readonly ILorvinoService lorvinoService;
        private readonly ISyncCommandList syncCommandList;
        private readonly IFolderStore folderStore;
        private readonly IKeyGenerator keyGenerator;
        private readonly ILorvinoSyncUtility syncUtility;
        private readonly IPitchCoeditService pitchCoeditService;
        private readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        private readonly IMediaUploader mediaUploader;

        /// <summary>
        /// Only assigns each injected service to its field, with no checks or other work.
        /// </summary>
        public PitchSyncCommandFactory(
            ILorvinoXmlService lorvinoXmlService,
            IPitchLorvinoStore lorvinoStore,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IPdomServiceProvider pdomServiceProvider,
            IMediaManager mediaManager,
            IThumbnailImageCache thumbnailImageCache,
            IStructuredLogging structuredLogging,
            IMediaStore mediaStore,
            ICompressionLibrary compressionLibrary,
            IPreviewUploaderService previewUploaderService,
            IMediaUploaderService mediaUploaderService,
            IFileManager fileManager,
            ILorvinoService lorvinoService,
            ISyncCommandList syncCommandList,
            IFolderStore folderStore,
            IKeyGenerator keyGenerator,
            ILorvinoSyncUtility syncUtility,
            IPitchCoeditService pitchCoeditService,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
            IMediaUploader mediaUploader)
        {
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoStore = lorvinoStore;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.pdomServiceProvider = pdomServiceProvider;
            this.mediaManager = mediaManager;
            this.thumbnailImageCache = thumbnailImageCache;
            this.structuredLogging = structuredLogging;
            this.mediaStore = mediaStore;
            this.compressionLibrary = compressionLibrary;
            this.previewUploaderService = previewUploaderService;
            this.mediaUploaderService = mediaUploaderService;
            this.fileManager = fileManager;
            this.lorvinoService = lorvinoService;
            this.syncCommandList = syncCommandList;
            this.folderStore = folderStore;
            this.keyGenerator = keyGenerator;
            this.syncUtility = syncUtility;
            this.pitchCoeditService = pitchCoeditService;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.mediaUploader = mediaUploader;
        }
        /// <summary>
        /// Arguments are positional, so their order must follow the PitchSyncCommand constructor
        /// exactly. A swap between two parameters of the same interface type would still compile.
        /// The descriptor and ForceSynchronization come from the per-call args and go last.
        /// </summary>
        ISyncCommand IObjectFactory<ISyncCommand, UploadCommandCreationArgs>.Create(UploadCommandCreationArgs args)
        {
            return new PitchSyncCommand(lorvinoService, lorvinoStore, lorvinoXmlService, previewUploaderService,
                mediaUploaderService, mediaManager, mediaStore, compressionLibrary, fileManager,
                thumbnailImageCache, diagnosticsLoggingHelper, structuredLogging,folderStore, pdomServiceProvider,
                keyGenerator, syncUtility, pitchCoeditService, unneededRemoteLorvinoRemover, mediaUploader,
                args.LorvinoDescriptor, args.ForceSynchronization);
        }

        /// <summary>
        /// A download command receives fewer services than an upload command: no uploader, preview,
        /// compression, file, folder, coedit or remover services. Of the args it takes only
        /// LorvinoDescriptor.
        /// </summary>
        ISyncCommand IObjectFactory<ISyncCommand, DownloadCommandCreationArgs>.Create(DownloadCommandCreationArgs args)
        {
            return new PitchDownloadCommand(lorvinoXmlService, lorvinoStore, diagnosticsLoggingHelper, pdomServiceProvider, mediaManager,
                structuredLogging, keyGenerator, syncUtility, args.LorvinoDescriptor);
        }
    }
}
