using System;
using System.IO;
using Caliburn.Micro;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Factories;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.IO;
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
                .Singleton<ICefRequestResponseFactory, CefRequestResponseFactory>()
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
                .Singleton<IUserSettingsService, UserSettingsService>();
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
