/*
 * Registers the Pitch application's services, view models, editor providers and dialogs in a
 * Caliburn.Micro SimpleContainer so they can later be resolved by interface. The single public
 * entry point runs ten private configuration steps in a fixed sequence, and each step chains
 * Singleton, PerRequest and RegisterImplementation calls on the shared container. Singleton
 * entries yield one lazily built instance shared by every consumer, while PerRequest entries build
 * a new object on each resolution. Only the window manager is constructed here, and the current
 * WPF Application object is captured here rather than on demand. Both go in as ready instances,
 * which ties the call to a point where that Application already exists.
 */
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using JalleRio.Windows.Core.ViewModels.Factory;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Desktop.Utils.App;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.IO;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.Font;
using Lorvino.Pitch.Utils.IO;
using Lorvino.Pitch.Utils.Localization;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.Utils.Sync;
using Lorvino.Pitch.Utils.TemplateUpdate;
using Lorvino.Pitch.Utils.UI;
using Lorvino.Pitch.Utils.Update;
using Lorvino.Pitch.Utils.Interfaces;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Pitch.ViewModels.UserControls;

namespace Lorvino.Pitch.Utils.App
{
    /// <summary>
    /// Holds no state of its own beyond the container it fills; calling the entry point twice would
    /// add a second entry for every service to the same container.
    /// </summary>
    public class PitchBootstrapperConfigurator
    {
        /// <summary>
        /// The container passed in at construction; every Configure method writes into it and none
        /// replaces it, so the registrations land in the caller's own container.
        /// </summary>
        private readonly SimpleContainer container;

        /// <summary>
        /// The container is stored without a null check, so a null argument only fails later, with
        /// a NullReferenceException, when the first Configure method dereferences it.
        /// </summary>
        public PitchBootstrapperConfigurator(SimpleContainer container) => this.container = container;

        /// <summary>
        /// Singleton and PerRequest only record factory handlers, so no services are built while
        /// this runs. The order below fixes where entries sit in the container, not when objects
        /// are constructed. The exceptions are ConfigureApplicationUtils, which creates the window
        /// manager, and its reading of Application.Current.
        /// </summary>
        public void ConfigurePitchSpecificServices()
        {
            // Registers authentication, the presentation store, the sync command machinery,
            // conflict resolution and portable file creation first; most of these are keyed or
            // paired with base-interface mappings.
            ConfigureLorvinoUtils();
            // Reads System.Windows.Application.Current at this moment, so the entry point must run
            // after the WPF Application object exists.
            ConfigureApplicationUtils();
            // Editor registrations are nearly all PerRequest, so each editor session gets fresh
            // providers while sharing a few runtime-wide singletons.
            ConfigurePitchEditor();
            ConfigureFunctionalities();
            ConfigureViewModels();
            // Update registrations come after the view models but depend on nothing registered
            // later in this sequence.
            ConfigureUpdate();
            ConfigureDialogs();
            ConfigurePreferences();
            ConfigureMenu();
            // Service registrations come last and are few: one shared request factory and a
            // per-request template service.
            ConfigureServices();
        }

        private void ConfigureLorvinoUtils()
        {
            // Lifetimes matter here. Two consumers resolving IPermissionHandler get two separate
            // PitchPermissionHandler objects, while two consumers resolving IPitchLorvinoStore
            // share one PitchLorvinoStore, built on the first request. PitchSyncCommandFactory is
            // registered under two closed IObjectFactory types, one for upload and one for
            // download creation arguments, and each resolution creates a new factory object.
            // Entries given a string such as "IConflictResolver" or "ILorvinoRemover" also carry
            // that key, and a lookup by that key finds them.
            container
                .Singleton<IPitchUserAuthenticator, PitchUserAuthenticator>()
                .RegisterImplementation<IUserAuthenticator, IPitchUserAuthenticator>()
                .PerRequest<IPermissionHandler, PitchPermissionHandler>()
                .PerRequest<IMediaManager, PitchMediaManager>()
                .PerRequest<IPdfToSwfMediaHelper, PdfToSwfMediaHelper>()
                .Singleton<IPitchLorvinoStore, PitchLorvinoStore>()
                .RegisterImplementation<ILorvinoStore, IPitchLorvinoStore>()
                .PerRequest<IRemoteLorvinoFilter, PitchRemoteLorvinoFilter>()
                .Singleton<IInitialEditorStateLookup, PitchInitialEditorStateLookup>()
                .Singleton<IEditorStateMachine, PitchEditorStateMachine>()
                .PerRequest<IPortableFileCreator, PitchPortableFileCreator>()
                .PerRequest<IObjectFactory<ISyncCommand, UploadCommandCreationArgs>, PitchSyncCommandFactory>()
                .PerRequest<IObjectFactory<ISyncCommand, DownloadCommandCreationArgs>, PitchSyncCommandFactory>()
                .PerRequest<ILorvinoXmlProcessor, LorvinoXmlProcessor>()
                .Singleton<IRemoteLorvinoProcessor, PitchRemoteLorvinoProcessor>()
                .Singleton<ISyncCommandManager, PitchSyncCommandManager>()
                .PerRequest<ILorvinoSyncUtility, PitchLorvinoSyncUtility>()

                .PerRequest<IPitchConflictResolver, PitchConflictResolver>("IConflictResolver")
                .RegisterImplementation<IConflictResolver, IPitchConflictResolver>()

                .Singleton<IPitchOnboardingProvider, PitchOnboardingProvider>()
                .Singleton<IPitchMediaUploadProgressStore, PitchMediaUploadProgressStore>()
                .PerRequest<ILorvinoRemover, PitchLorvinoRemover>("ILorvinoRemover")
                .Singleton<IPbizFileCreator, PbizFileCreator>()
                .Singleton<IPortableFunctionality, PitchPortableFunctionality>("IPortableFunctionality")
                .PerRequest<IOtherProductLauncher, PitchOtherProductLauncher>()
                .PerRequest<ILorvinoCreationFinishedStream, LorvinoCreationFinishedStream>()
                .Singleton<IBluetoothPermissionRegistrator, BluetoothPermissionRegistrator>()
                .PerRequest<IUrlRewriter, PitchUrlRewriter>();
        }

        /// <summary>
        /// Wires window management, view management, application lifecycle, settings, storage
        /// paths, resource locators and several platform helpers; it is the only step that puts
        /// ready-made instances into the container.
        /// </summary>
        private void ConfigureApplicationUtils()
        {
            // Constructed directly with new rather than by the container, so its constructor
            // receives no injected dependencies and the object exists before any resolution
            // happens.
            var windowManager = new PitchLorvinoWindowManager();
            // A null key makes this the unkeyed registration for the service type, which plain
            // type-based lookups use.
            container.RegisterInstance(typeof(IPitchLorvinoWindowManager), null, windowManager);
            container.RegisterInstance(typeof(ILorvinoWindowManager), null, windowManager);
            // Registering the same object under Caliburn's IWindowManager means framework code
            // that asks for the standard window manager gets this Pitch instance, along with any
            // child-window state it holds.
            container.RegisterInstance(typeof(IWindowManager), null, windowManager);
            // This is the fourth service type mapped to the one windowManager object, so all four
            // resolve to a single shared instance.
            container.RegisterInstance(typeof(IChildWindowStatusMonitor), null, windowManager);

            // Most application-wide infrastructure here is Singleton, because settings, storage
            // paths, resource locators and template stores are shared. Providers such as
            // IBaseNamespaceProvider and IApplicationDataUpdater are PerRequest, so each caller
            // builds its own.
            container
                .Singleton<IPitchViewManager, PitchViewManager>()
                .RegisterImplementation<IViewManager, IPitchViewManager>()
                .Singleton<IApplicationInitializer, PitchApplicationInitializer>()
                .Singleton<IApplicationFinalizer, PitchApplicationFinalizer>()
                .Singleton<IPitchApplicationRestarter, PitchApplicationRestarter>()
                .Singleton<IPitchApplicationSettingsManager, PitchApplicationSettingsManager>()
                .RegisterImplementation<IApplicationSettingsManager, IPitchApplicationSettingsManager>()
                .Singleton<IPitchUserStoragePathProvider, PitchUserStoragePathProvider>()
                .RegisterImplementation<IUserStoragePathProvider, IPitchUserStoragePathProvider>()
                .PerRequest<IBaseNamespaceProvider, PitchBaseNamespaceProvider>()
                .PerRequest<IStorageIdentifierProvider, StorageIdentifierProvider>()
                .PerRequest<IApplicationDataUpdater, PitchApplicationDataUpdater>()
                .Singleton<IPitchTemplateUpdater, PitchTemplateUpdater>()
                .Singleton<IPitchResourceLocator, PitchInstalledResourceLocator>()
                .RegisterImplementation<IResourceLocator, IPitchResourceLocator>()
                .Singleton<IPitchCachedResourceLocator, PitchCachedResourceLocator>()
                .RegisterImplementation<ICachedResourceLocator, IPitchCachedResourceLocator>()
                .Singleton<IPitchTemplateStore, PitchTemplateStore>()
                .Singleton<IEditorUserSettingsStorage, EditorUserSettingsStorage>()
                .Singleton<ISystemInfoProvider, SystemInfoProvider>();
            // The value is read once, when this line runs, and stored as is; a later change to
            // Application.Current is not picked up. Consumers that resolve IPitchApplication need
            // the running Application object to implement that interface.
            container.RegisterInstance(typeof(IPitchApplication), null, System.Windows.Application.Current);

            // Media, contacts and font updating are shared singletons, while crash reporting,
            // i18n, the export compatibility checker and the Bluetooth connector are rebuilt on
            // every resolution.
            container
                .Singleton<IMediaStore, MediaStore>()
                .PerRequest<ICrashReporting, PitchCrashReporting>()
                .PerRequest<IPitchAppScheme, PitchAppScheme>()
                .Singleton<ILorvinoContactListStore, PitchLorvinoContactListStore>()
                .PerRequest<IAppDependentI18n, PitchI18n>()
                .PerRequest<IPitchPortableExportCompatibilityChecker, PitchPortableExportCompatibilityChecker>()
                .Singleton<IPitchDropDownMenuParser, PitchDropDownMenuParser>()
                .Singleton<IConnectionHealthCheckerUrlProvider, ConnectionHealthCheckerUrlProvider>()
                .PerRequest<INativeFeatureHelper, NativeFeatureHelper>()
                .PerRequest<IBluetoothConnector, BluetoothConnector>()
                .Singleton<IFontUpdater, PitchFontUpdater>();
        }

        /// <summary>
        /// Runs after ConfigureMenu in the entry point's sequence; it registers registry storage,
        /// filter providers, preference storage and product capabilities.
        /// </summary>
        private void ConfigurePreferences()
        {
            // PitchPreferencesDataStorage is a keyed singleton under "IPreferencesDataStorage" and
            // is also mapped from the base IPreferencesDataStorage interface. The same
            // Pitch-interface-then-base-interface pairing is used for the filter provider and the
            // product capabilities.
            container
                .Singleton<IRegistryStorage, PitchRegistryStorage>()
                .Singleton<IPitchLorvinoFilterProvider, PitchLorvinoFilterProvider>()
                .RegisterImplementation<ILorvinoFilterProvider, IPitchLorvinoFilterProvider>()
                .Singleton<IPitchPreferencesDataStorage, PitchPreferencesDataStorage>("IPreferencesDataStorage")
                .RegisterImplementation<IPreferencesDataStorage, IPitchPreferencesDataStorage>()
                .Singleton<IPitchProductCapabilities, PitchProductCapabilities>()
                .RegisterImplementation<IProductCapabilities, IPitchProductCapabilities>();
        }

        /// <summary>
        /// Registers everything an editor session uses: presenter view loading and requests,
        /// JavaScript resource and request handling, and the provider set reached through the
        /// service provider dispatcher.
        /// </summary>
        private void ConfigurePitchEditor()
        {
            // JsRequestHandler backs both IEditorCefRequestHandler<IPitchEditorViewModel> and
            // IPdfExportRequestHandler, and with PerRequest each resolution of either interface is
            // a distinct object. Only ICefRuntime, IGeneratedResourceLoader, IClientKeyValueStore
            // and IPitchEditorLoggingManager are singletons, so state kept in them spans every
            // editor session, while the remaining providers are per session.
            container
                .PerRequest<IPresenterViewResourceHandler, PresenterViewResourceHandler>()
                .PerRequest<IPresenterViewRequestHandler, PresenterViewRequestHandler>()
                .PerRequest<IPresenterViewLoader, PresenterViewLoader>()
                .PerRequest<IJsLorvinoLoader, JsLorvinoLoader>()
                .PerRequest<IJsResourceHandler, JsResourceHandler>()
                .PerRequest<IEditorCefRequestHandler<IPitchEditorViewModel>, JsRequestHandler>()
                .PerRequest<IPdfExportRequestHandler, JsRequestHandler>()
                .PerRequest<ILorvinoCefBrowserDisposer, PitchLorvinoCefBrowserDisposer>()
                .PerRequest<IEditorSessionServiceProvider, EditorSessionServiceProvider>()
                .PerRequest<IEditorServiceProviderDispatcher, EditorServiceProviderDispatcher>()
                .PerRequest<ILorvinoProvider, LorvinoProvider>()
                .PerRequest<ILorvinoDataClient, LorvinoDataClient>()
                .PerRequest<ITemplateProvider, TemplateProvider>()
                .PerRequest<IUserSettingsProvider, UserSettingsProvider>()
                .PerRequest<IUserLicenseProvider, UserLicenseProvider>()
                .PerRequest<IExternalDropDownMenuUpdater, ExternalDropDownMenuUpdater>()
                .PerRequest<IMediaUploadProvider, MediaUploadProvider>()
                .PerRequest<IMeetingProvider, MeetingProvider>()
                .PerRequest<IMobileClickerConnectionProvider, MobileClickerConnectionProvider>()
                .PerRequest<INavigationProvider, NavigationProvider>()
                .PerRequest<ILorvinoComProxyProvider, ProxyProvider>()
                .PerRequest<IFullscreenProvider, FullscreenProvider>()
                .PerRequest<IAssetLoaderProvider, AssetLoaderProvider>()
                .PerRequest<ISymbolProvider, SymbolProvider>()
                .PerRequest<ILoggerProvider, LoggerProvider>()
                .PerRequest<ICoeditResourceHandler, CoeditRequestHandler>()
                .PerRequest<IShareProviderFactory, ShareProviderFactory>()
                .PerRequest<IPreventCloseWithoutSaveProvider, PreventCloseWithoutSaveProvider>()
                .PerRequest<ILorvinoLoadingProgressMonitor, LorvinoLoadingProgressMonitor>()
                .PerRequest<IPdfProvider, PdfProvider>()
                .PerRequest<IExternalHelpLauncher, ExternalHelpLauncher>()
                .Singleton<IClientKeyValueStore, ClientKeyValueStore>()
                .PerRequest<ICoeditEventHandlerProvider, CoeditEventHandlerProvider>()
                .PerRequest<INewLorvinoLauncher, NewLorvinoLauncher>()
                .PerRequest<IUpsellDialogProvider, UpsellDialogProvider>()
                .PerRequest<IDetailedViewLauncher, DetailedViewLauncher>()
                .PerRequest<IColorPickerProvider, ColorPickerProvider>()
                .Singleton<IGeneratedResourceLoader, PitchGeneratedResourceLoader>()
                .PerRequest<ILorvinoMediaLoader, PitchMediaResourceLoader>()
                .Singleton<ICefRuntime, PitchCefRuntimeWrapper>()
                .Singleton<IPitchEditorLoggingManager, PitchEditorLoggingManager>()
                .PerRequest<IPitchEditorClosingHandler, PitchEditorClosingHandler>()
                .RegisterImplementation<IEditorClosingHandler, IPitchEditorClosingHandler>()
                .PerRequest<IPresenterViewProvider, PresenterViewProvider>();
        }

        /// <summary>
        /// Registers copy, open, create, relocate, export, import, share, privacy and link-details
        /// operations, nearly all under string keys.
        /// </summary>
        private void ConfigureFunctionalities()
        {
            // Several keys name the base interface rather than the registered one, for example
            // "ILorvinoCopier" on IPitchLorvinoCopier, so a lookup must use the exact key string
            // given here. PezFunctionality serves both IPezFileExporter and IPezFileImporter, and
            // each resolution creates a separate instance. INewLorvinoCreator is the only
            // singleton in this group.
            container
                .PerRequest<IPitchLorvinoCopier, PitchLorvinoCopier>("ILorvinoCopier")
                .RegisterImplementation<ILorvinoCopier, IPitchLorvinoCopier>()
                .PerRequest<IPitchLorvinoOpener, PitchLorvinoOpener>("ILorvinoOpener")
                .RegisterImplementation<ILorvinoOpener, IPitchLorvinoOpener>()
                .Singleton<INewLorvinoCreator, PitchLorvinoCreator>("INewLorvinoCreator")
                .PerRequest<ILorvinoRelocator, LorvinoRelocator>("ILorvinoRelocator")
                .PerRequest<IPezFileExporter, PezFunctionality>("IPezFileExporter")
                .PerRequest<IPezFileImporter, PezFunctionality>("IPezFileImporter")
                .PerRequest<ILorvinoShareFunctionality, PitchLorvinoShareFunctionality>("ILorvinoShareFunctionality")
                .PerRequest<ILorvinoShareViaLinkFunctionality, PitchLorvinoShareViaLinkFunctionality>(
                    "ILorvinoShareViaLinkFunctionality")
                .PerRequest<ILorvinoPrivacyFunctionality, PitchLorvinoPrivacyFunctionality>("ILorvinoPrivacyFunctionality")
                .PerRequest<IPitchLinkDetailsViewModelFactory, PitchLinkDetailsViewModelFactory>("IPitchLinkDetailsFactory")
                .PerRequest<IPdfFileExporter, PitchPdfFileExporter>("IPdfFileExporter")
                .PerRequest<IPbizFileExporter, PbizFileExporter>("IPbizFileExporter");
        }

        /// <summary>
        /// Registers the shell, home, header, filter, sync status, dialog and detail view models,
        /// plus the card view model factory and the collection that tracks cards.
        /// </summary>
        private void ConfigureViewModels()
        {
            // Long-lived screens such as the main shell, start, home, header and details view
            // models are singletons, while dialogs are PerRequest, so each opening starts from a
            // new view model. IHomeViewModel is the target of three further mappings
            // (IFilterViewModel, ISyncedLorvinoCountDisplayer and ILocalLorvinoCountDisplayer).
            // ISynchronizedLorvinoCardViewModelCollection is a singleton targeted by four
            // ILorvinoStatusViewModelGetter mappings, which take status and card view models by
            // Oid or by Lid.
            container
                .PerRequest<ILoginViewModel, PitchLoginViewModel>()
                .Singleton<IStartViewModel, StartViewModel>("IStartViewModel")
                .Singleton<IPresenterViewOptionViewModel, PresenterViewOptionViewModel>()
                .Singleton<IPitchMainMenuViewModel, PitchMainMenuViewModel>()
                .PerRequest<IPitchExpirationNotificationBarViewModel, PitchExpirationNotificationBarViewModel>()
                .Singleton<IMainShellViewModel, PitchMainShellViewModel>()
                .Singleton<IPitchHomeViewModel, PitchHomeViewModel>("IHomeViewModel")
                .RegisterImplementation<IHomeViewModel, IPitchHomeViewModel>()
                .RegisterImplementation<IFilterViewModel, IHomeViewModel>()
                .Singleton<IHeaderViewModel, PitchHeaderViewModel>()
                .RegisterImplementation<ISyncedLorvinoCountDisplayer, IHomeViewModel>()
                .RegisterImplementation<ILocalLorvinoCountDisplayer, IHomeViewModel>()
                .Singleton<IPitchLorvinoFilterListViewModel, PitchLorvinoFilterListViewModel>("ILorvinoFilterListViewModel")
                .RegisterImplementation<ILorvinoFilterListViewModel, IPitchLorvinoFilterListViewModel>()
                .Singleton<ISyncStatusViewModel, PitchSyncStatusViewModel>()
                .PerRequest<ICollaboratorListViewModel, PitchCollaboratorListViewModel>()
                .PerRequest<IPitchShareDialogViewModel, PitchShareDialogViewModel>()
                .PerRequest<IPitchLinkSetupDialogViewModel, PitchLinkSetupDialogViewModel>()
                .PerRequest<IPitchLinkListViewModel, PitchLinkListViewModel>()
                .PerRequest<IPitchConflictResolutionViewModel, PitchConflictResolutionViewModel>()
                .PerRequest<IPitchLinkDetailsDialogViewModel, PitchLinkDetailsDialogViewModel>()
                .PerRequest<IPitchExportPresentationDialogViewModel, PitchExportPresentationDialogViewModel>()
                .PerRequest<IPitchPrivacyDialogViewModel, PitchPrivacyDialogViewModel>()
                .PerRequest<IPitchTrialExpiredDialogViewModel, PitchTrialExpiredDialogViewModel>()
                .PerRequest<IPitchLicenseExpiredDialogViewModel, PitchLicenseExpiredDialogViewModel>()
                .PerRequest<IPitchUpsellDialogViewModel, PitchUpsellDialogViewModel>()
                .PerRequest<IPitchViewModelFactory, PitchViewModelFactory>()
                .RegisterImplementation<IViewModelFactory, IPitchViewModelFactory>()
                .PerRequest<IEditorViewModel, PitchEditorViewModel>()
                .PerRequest<ISettingsViewModel, PitchSettingsViewModel>()
                .PerRequest<IPitchTemplateDialogViewModel, PitchTemplateDialogViewModel>()
                .PerRequest<ITermsOfUseDialogViewModel, PitchTermsOfUseViewModel>()
                .Singleton<IObjectFactory<ILorvinoCardViewModel, LorvinoCardViewModelCreationArgs>,
                    PitchLorvinoCardViewModelFactory>()
                .Singleton<ISynchronizedLorvinoCardViewModelCollection, PitchSynchronizedLorvinoCardViewModelCollection>()
                .RegisterImplementation<
                    ILorvinoStatusViewModelGetter<IPresentationStatusViewModel, JalleRio.Windows.Common.Models.Oid>,
                    ISynchronizedLorvinoCardViewModelCollection>()
                .RegisterImplementation<
                    ILorvinoStatusViewModelGetter<IExportStatusViewModel, JalleRio.Windows.Common.Models.Lid>,
                    ISynchronizedLorvinoCardViewModelCollection>()
                .RegisterImplementation<
                    ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, JalleRio.Windows.Common.Models.Lid>,
                    ISynchronizedLorvinoCardViewModelCollection>()
                .RegisterImplementation<
                    ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, JalleRio.Windows.Common.Models.Oid>,
                    ISynchronizedLorvinoCardViewModelCollection>()
                .PerRequest<IPitchPdfExportViewModel, PitchPdfExportViewModel>()
                .PerRequest<ILorvinoDetailsCollaboratorToolbarViewModel, LorvinoDetailsCollaboratorToolbarViewModel>()
                .Singleton<ILorvinoDetailsViewModel, LorvinoDetailsViewModel>();
        }

        /// <summary>
        /// Registers the update manager factory, the application updater and the auto-update
        /// manager.
        /// </summary>
        private void ConfigureUpdate()
        {
            // The factory and the application updater are PerRequest, while the auto-update
            // manager is a single shared instance that is also mapped from the base
            // IAutoUpdateManager interface.
            container
                .PerRequest<ISquirrelUpdateManagerFactory, SquirrelUpdateManagerFactory>()
                .PerRequest<IPitchApplicationUpdater, PitchApplicationUpdater>()
                .Singleton<IPitchAutoUpdateManager, PitchAutoUpdaterManager>()
                .RegisterImplementation<IAutoUpdateManager, IPitchAutoUpdateManager>();
        }

        /// <summary>
        /// Registers the dialog displayer and the update progress dialog.
        /// </summary>
        private void ConfigureDialogs()
        {
            // A single dialog displayer instance is shared across the application, and each
            // resolution of the update progress dialog view model gets a new one.
            container
                .Singleton<IPitchDialogDisplayer, PitchDialogDisplayer>()
                .RegisterImplementation<IDialogDisplayer, IPitchDialogDisplayer>()
                .PerRequest<IPitchUpdateProgressDialogViewModel, PitchUpdateProgressDialogViewModel>();
        }

        /// <summary>
        /// The drop-down menu provider is the only registration in this step.
        /// </summary>
        private void ConfigureMenu()
        {
            // PerRequest, so each consumer gets its own PitchDropDownMenuProvider.
            container.PerRequest<IPitchDropDownMenuProvider, PitchDropDownMenuProvider>();
        }

        /// <summary>
        /// Registers the request factory and the template service.
        /// </summary>
        private void ConfigureServices()
        {
            // FluentRequestFactory is a shared singleton, while TemplateService is built anew on
            // each resolution.
            container
                .Singleton<IFluentRequestFactory, FluentRequestFactory>()
                .PerRequest<ITemplateService, TemplateService>();
        }
    }
}
