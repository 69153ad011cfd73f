using System.IO;
using System;
using Caliburn.Micro;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Interfaces.Threading;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Utils.Font;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.Utils.Logging;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Pdom;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Preferences;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Factories;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.IO;
using JalleRio.Windows.Desktop.Utils.Platform;
using JalleRio.Windows.Services.Services;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The framework's own services: the implementations a program does not register itself.
    /// </summary>
    public static class FrameworkServices
    {
        public const string LogFolderName = "Logs";
        public const string LogFileName = "application.log";

        public static void Register(SimpleContainer container)
        {
            var logger = new Lazy<ILogger>(() => new FileLogger(GetLogFilePath(container)));
            container.Handler<ILogger>(_ => logger.Value);

            container
                .Singleton<ISchedulerHelper, SchedulerHelper>()
                .Singleton<IFileManager, FileManager>()
                .Singleton<IRobustFileManager, RobustFileManager>()
                .Singleton<ISerializationHelper, SerializationHelper>()
                .Singleton<IKeyGenerator, KeyGenerator>()
                .Singleton<ICompressionLibrary, CompressionLibrary>()
                .Singleton<IConnectionHealthChecker, ConnectionHealthChecker>()
                .PerRequest<ISingleExecutor, SingleExecutor>()
                .PerRequest<IReaderWriterLock, SlimReaderWriterLock>()
                .Singleton<IDiagnosticsLoggingHelper, DiagnosticsLoggingHelper>()
                .Singleton<IStructuredLogging, StructuredLogging>()
                .PerRequest<IPortableFileManager, PortableFileManager>()
                .Singleton<ISplashScreenViewModel, SplashScreenViewModel>()
                .Singleton<IFluentMessageBoxFactory, FluentMessageBoxFactory>()
                .Singleton<IClipboard, DesktopClipboard>()
                .Singleton<ITranslationManager, TranslationManager>()
                .PerRequest<I18n, I18n>()
                .Singleton<ICefRequestResponseFactory, CefRequestResponseFactory>()
                .Singleton<RemoteLorvinoLoader, RemoteLorvinoLoader>()
                .PerRequest<IFontResourceLoader, FontResourceLoader>()
                .Singleton<LorvinoListViewModel, LorvinoListViewModel>()
                .RegisterImplementation<ILorvinoListViewModel, LorvinoListViewModel>()
                .RegisterImplementation<IDefaultContentViewModel, LorvinoListViewModel>()
                .Singleton<IBinaryDownloaderService, BinaryDownloaderService>()
                .Singleton<IConversionService, ConversionService>()
                .Singleton<IForwardService, ForwardService>()
                .Singleton<ILorvinoService, LorvinoService>()
                .Singleton<ILorvinoXmlService, LorvinoXmlService>()
                .Singleton<IMediaUploaderService, MediaUploaderService>()
                .Singleton<IPreviewUploaderService, PreviewUploaderService>()
                .Singleton<IShareService, ShareService>()
                .Singleton<IUserService, UserService>()
                .Singleton<IUserSettingsService, UserSettingsService>()
                .Singleton<IFontDownloaderService, FontDownloaderService>()
                .Singleton<IPitchShareService, PitchShareService>()
                .Singleton<IPitchLinkService, PitchLinkService>()
                .Singleton<IPitchCoeditService, PitchCoeditService>()
                .Singleton<IHttpContentCreator, HttpContentCreator>()
                .Singleton<ServiceTokenStore, ServiceTokenStore>()
                .RegisterImplementation<IServiceTokenStore, ServiceTokenStore>()
                .RegisterImplementation<ICsrfTokenProvider, ServiceTokenStore>()
                .Singleton<IPreferencesStorage, PreferencesStorage>()
                .Singleton<ILoggingManager, LoggingManager>()
                .Singleton<IHsLoggerHandler, HsLoggerHandler>()
                .Singleton<IExportLoggingHelper, ExportLoggingHelper>()
                .Singleton<IFilterLoggingHelper, FilterLoggingHelper>()
                .Singleton<IFollowLoggingHelper, FollowLoggingHelper>()
                .Singleton<IHomeScreenLoggingHelper, HomeScreenLoggingHelper>()
                .Singleton<IInitializationLoggingHelper, InitializationLoggingHelper>()
                .Singleton<ILoginLoggingHelper, LoginLoggingHelper>()
                .Singleton<ILorvinoFilterListLoggingHelper, LorvinoFilterListLoggingHelper>()
                .Singleton<IShareLoggingHelper, ShareLoggingHelper>()
                .Singleton<ILocalizationManager, LocalizationManager>()
                .Singleton<IEnvironmentInfoProvider, EnvironmentInfoProvider>()
                .Singleton<IDeviceIdProvider, DeviceIdProvider>()
                .Singleton<IEmbeddedResourceManager, EmbeddedResourceManager>()
                .Singleton<ICachingFileManager, CachingFileManager>()
                .Singleton<IConnectionHealthCheckerManager, ConnectionHealthCheckerManager>()
                .Singleton<IUriNavigator, UriNavigator>()
                .Singleton<ILocalResourceManager, LocalResourceManager>()
                .Singleton<IHashProvider, HashProvider>()
                .Singleton<ISevenZipManager, SevenZipManager>()
                .Singleton<IThumbnailExtractor, ThumbnailExtractor>()
                .Singleton<IThumbnailImageCache, ThumbnailImageCache>()
                .Singleton<IFontHelper, FontHelper>()
                .Singleton<IPdomServiceProvider, PdomServiceProvider>()
                .Singleton<IMediaUploadUtility, MediaUploadUtility>()
                .Singleton<IMediaUploader, MediaUploader>()
                .Singleton<IEditorLoadingTimeMonitoring, EditorLoadingTimeMonitoring>()
                .RegisterImplementation<ISearchTextProvider, IHeaderViewModel>()
                .PerRequest<IThreadSafeAccess, ThreadSafeAccess>()
                .Singleton<ICustomIntervalFormatter, CustomIntervalFormatter>()
                .Singleton<CancellationCoordinator, CancellationCoordinator>()
                .RegisterImplementation<IGlobalCancellationCoordinator, CancellationCoordinator>()
                .RegisterImplementation<ILocalCancellationCoordinatorFactory, CancellationCoordinator>()
                .Singleton<IFacebookLoginDialogViewModel, FacebookLoginDialogViewModel>()
                .Singleton<IDialogStackViewModel, DialogStackViewModel>()
                .Singleton<IFolderStore, FolderStore>()
                .Singleton<ILorvinoDescriptorFactory, LorvinoDescriptorFactory>()
                .Singleton<ILorvinoThumbnailLoader, LorvinoThumbnailLoader>()
                .Singleton<ILorvinoDescriptorFilter, LorvinoDescriptorFilter>()
                .Singleton<ILorvinoDescriptorSyncManager, LorvinoDescriptorSyncManager>()
                .Singleton<SyncCommandList, SyncCommandList>()
                .RegisterImplementation<ISyncCommandList, SyncCommandList>()
                .Singleton<ISyncManager, SyncManager>()
                .Singleton<IUnneededRemoteLorvinoRemover, UnneededRemoteLorvinoRemover>()
                .Singleton<IUserLorvinoFirstLoadingStatus, UserLorvinoFirstLoadingStatus>()
                .Singleton<IHomeScreenStateProvider, HomeScreenStateProvider>();
        }

        /// <summary>
        /// %LOCALAPPDATA%\&lt;the program's storage folder&gt;\Logs\application.log
        /// </summary>
        private static string GetLogFilePath(SimpleContainer container)
        {
            var rootFolderName = container.GetInstance<IStorageIdentifierProvider>()?.RootFolderName ?? "JalleRio";
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                rootFolderName, LogFolderName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, LogFileName);
        }
    }
}
