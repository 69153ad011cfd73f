/*
 * Wires the Pitch app into the shared desktop framework built on Caliburn.Micro. The bootstrapper
 * extends the base dialog bindings and registers a "$lorvinoCardViewModel" action argument. It
 * hands service registration to PitchBootstrapperConfigurator, adds view-location rules at startup
 * and limits type scanning to three assemblies. The window manager picks Pitch window classes by
 * view model type and finds presenter and template-chooser windows among the open windows.
 * PitchSingleInstance passes a scheme link on to an instance that is already running,
 * PitchCrashReporting supplies a shared Raygun client and tags, and PitchViewModelFactory resolves
 * dialog view models from the IoC container and initializes them with the caller's arguments.
 */
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utilities;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using Caliburn.Micro;
using MahApps.Metro.Controls.Dialogs;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Models;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using JalleRio.Windows.Desktop.Utils.CEF.SmartResourceLoader.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using ExecutionContext = Caliburn.Micro.ActionExecutionContext;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Lorvino.Pitch.Utils.File.Factories;
using Lorvino.Pitch.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Common.Services.Models;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.Utils.Platform;
using JalleRio.Windows.Desktop.Views;
using JalleRio.Windows.Desktop.Views.Dialogs;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchAppBootstrapper : AppBootstrapper
    {
        #region Overrides of BaseAppBootstrapper

        /// <summary>
        /// Starts from the base bindings and adds the Pitch dialog view models, each mapped to the
        /// view type that displays it. Several of them reuse the generic CommonDialog or
        /// CommonModernDialogView instead of a dedicated view.
        /// </summary>
        public override Dictionary<Type, Type> InitializeDialogViewModelViewBindings()
        {
            var bindings = base.InitializeDialogViewModelViewBindings();

            // Dictionary.Add throws ArgumentException on a duplicate key, so none of these view
            // model types may already be bound by the base method or listed twice here.
            bindings.Add(typeof(PitchLicenseExpirationDialogViewModel), typeof(CommonModernDialogView));
            bindings.Add(typeof(PitchShareDialogViewModel), typeof(Views.Dialogs.PitchShareDialogView));
            bindings.Add(typeof(PitchTemplateDialogViewModel), typeof(Views.Dialogs.PitchTemplateDialogView));
            bindings.Add(typeof(PitchExportPresentationDialogViewModel), typeof(Pitch.Views.Dialogs.PitchExportPresentationDialog));
            bindings.Add(typeof(PitchConflictResolutionViewModel), typeof(Views.Dialogs.PitchConflictResolutionView));
            bindings.Add(typeof(PitchSaveLorvinoFailedBeforeReloadDialogViewModel), typeof(CommonDialog));
            bindings.Add(typeof(PitchSyncLorvinoFailedViewModel), typeof(CommonDialog));
            bindings.Add(typeof(PitchTermsOfUseViewModel), typeof(CommonModernDialogView));

            return bindings;
        }

        protected override void Configure()
        {
            // The base configuration runs first, and the Pitch registrations below are then added
            // to the same Container.
            base.Configure();
            
            // Lets action messages in XAML pass "$lorvinoCardViewModel" as an argument, resolved
            // per call from the element that raised the action.
            MessageBinder.SpecialValues.Add("$lorvinoCardViewModel", GetLorvinoCardViewModelFromActionExecutionContext);

            // The configurator receives the bootstrapper's Container, so the Pitch-specific
            // services are registered in the container that IoC resolves from.
            var configurator = new PitchBootstrapperConfigurator(Container);
            configurator.ConfigurePitchSpecificServices();
        }

        /// <summary>
        /// Returns the card view model of the nearest ILorvinoDetailsViewModel, starting at the
        /// source's own DataContext and then walking up the logical tree. Returns null when there
        /// is no context or no match.
        /// </summary>
        private static ILorvinoCardViewModel GetLorvinoCardViewModelFromActionExecutionContext(ExecutionContext context)
        {
            if (context == null)
            {
                return null;
            }

            // The element that raised the action is checked first. If its own DataContext is a
            // details view model, no tree walk is needed.
            var data = context.Source.DataContext as ILorvinoDetailsViewModel;
            if (data != null)
            {
                return data.LorvinoCardViewModel;
            }

            // Walking starts at the source's logical Parent, not the source itself, because the
            // source was already checked above. Each step asks FindDataContextType on the
            // ancestor, and the first hit wins, so the nearest details view model is used.
            for (DependencyObject target = context.Source.Parent; target != null;
                target = LogicalTreeHelper.GetParent(target))
            {
                data = FindDataContextType<ILorvinoDetailsViewModel>(target);
                if (data != null)
                {
                    return data.LorvinoCardViewModel;
                }
            }

            return null;
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            base.OnStartup(sender, e);

            // The naming rules are added only after the base startup work has finished, so only
            // view lookups made after this call use them.
            RenameViewModelMapping();
        }

        #region View Model View Mapping

        ///<remarks>
        /// The ViewModels will use the Views from the Base Next project.
        ///</remarks>
        private static void RenameViewModelMapping()
        {
            // Maps Pitch-prefixed view models to shared views. For example,
            // Lorvino.Pitch.ViewModels.PitchFooViewModel resolves to
            // JalleRio.Windows.Desktop.Views.FooView. The third pattern is the global filter
            // that decides which names the rule is tried on.
            ViewLocator.NameTransformer.AddRule(@"Lorvino\.Pitch\.ViewModels\.Pitch(?<basename>[A-Za-z_]\w*)(?<suffix>ViewModel$)",
                "JalleRio.Windows.Desktop.Views.${basename}View",
                @"Lorvino\.Pitch\.ViewModels\.Pitch([A-Za-z_]\w*\.)*[A-Za-z_]\w*ViewModel$");
            
            // Any other view model under a ViewModels namespace is looked up in
            // Lorvino.Pitch.Views, with the View suffix.
            ViewLocator.AddNamespaceMapping("*.ViewModels.*", "Lorvino.Pitch.Views", "View");
        }

        /// <summary>
        /// Caliburn looks for views and view models by name only in these assemblies: the Pitch
        /// assembly, the one holding AppBootstrapper, and the one holding IConductorItemViewModel.
        /// A view in any other assembly is not found by name.
        /// </summary>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return new [] {
                Assembly.GetExecutingAssembly(),
                typeof(AppBootstrapper).Assembly,
                typeof(IConductorItemViewModel).Assembly
            };
        }

        #endregion

        #endregion
    }
    public class PitchCrashReporting : CrashReporting
    {
        /// <summary>
        /// The client is static, so every PitchCrashReporting instance reports through the same
        /// RaygunClient.
        /// </summary>
        private static readonly Mindscape.Raygun4Net.RaygunClient CrashReportingClient =
            new Mindscape.Raygun4Net.RaygunClient("YOUR_RAYGUN_API_KEY");

        public override Mindscape.Raygun4Net.RaygunClient CrashClient => CrashReportingClient;

        /// <summary>
        /// These fixed tags are exposed as BaseTags, and the same list is returned on every access.
        /// </summary>
        private static readonly IEnumerable<string> PitchBaseTags =
            new List<string>() { "pitch", "x64" };

        public override IEnumerable<string> BaseTags => PitchBaseTags;
    }
    public class PitchLorvinoWindowManager : LorvinoWindowManager, IPitchLorvinoWindowManager
    {
        #region Views
        
        public IPresenterWindow GetPresenterView(IPresenterViewModel presenterViewModel)
        {
            if (presenterViewModel == null)
            {
                return null;
            }

            // Returns null both when the view model is null and when the child window for its
            // WindowId is missing or is not an IPresenterWindow, because of the "as" cast.
            return GetChildWindow(presenterViewModel.WindowId) as IPresenterWindow;
        }

        #endregion

        /// <summary>
        /// Scans the open windows in order and returns the first editor window whose descriptor
        /// shows the template chooser, or null when there is none.
        /// </summary>
        public ILorvinoWindow GetEditorWithTemplateChooser()
        {
            return OpenedWindows
                .OfType<ILorvinoWindow>()
                .Where(lorvinoWindow =>
                {
                    var editorViewModel = lorvinoWindow.EditorViewModel;
                    // Comparing with "== true" turns a missing editor view model or descriptor
                    // (null) into false, so those windows are skipped instead of throwing.
                    return editorViewModel?.LorvinoDescriptor?.IsTemplateChooserVisible == true;
                })
                .FirstOrDefault();
        }
        
        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            // The presenter check comes before the PDF export check, so a model that implements
            // both interfaces gets a PresenterWindow. Both windows take the view as their Content.
            if (model is IPresenterViewModel presenterViewModel)
            {
                return new Views.PresenterWindow(presenterViewModel)
                {
                    Content = view
                };
            }

            if (model is IPitchPdfExportViewModel pitchPdfExportViewModel)
            {
                return new Views.PitchPdfExportWindow(pitchPdfExportViewModel)
                {
                    Content = view
                };
            }

            // Any model that is not a presenter or PDF export view model is left to the base
            // window creation.
            return base.EnsureWindow(model, view, isDialog);
        }

        /// <summary>
        /// Only IPitchEditorViewModel gets a PitchLorvinoWindow. Any other model returns null.
        /// </summary>
        protected override ILorvinoWindow CreateWindowForLorvino(object model, object view)
        {
            if (model is IPitchEditorViewModel pitchEditorViewModel)
            {
                return new Views.PitchLorvinoWindow(pitchEditorViewModel)
                {
                    Content = view
                };
            }

            return null;
        }

        #region Overrides of LorvinoWindowManager
        
        public override void ShowLorvinoWindowInFullScreenIfNeeded(IEditorViewModel editorViewModel,
            ILorvinoWindow lorvinoWindow)
        {
            // Full screen is skipped only for an editor opened in Edit mode on a machine with
            // exactly one screen. For example, Edit mode with two screens, or any other opening
            // mode, goes on to the base decision.
            if (editorViewModel.OpeningMode == LorvinoOpeningMode.Edit &&
                System.Windows.Forms.Screen.AllScreens.Length == 1)
            {
                return;
            }

            base.ShowLorvinoWindowInFullScreenIfNeeded(editorViewModel, lorvinoWindow);
        }

        #endregion
    }
    public class PitchSingleInstance : SingleInstance
    {
        private readonly PitchArgumentParser argumentParser;

        /// <summary>
        /// The parser is kept so that CheckAndNotify can read the scheme link once the instance
        /// check is done.
        /// </summary>
        public PitchSingleInstance(string uniqueId, PitchArgumentParser argumentParser) : base(uniqueId, "Lorvino Next")
        {
            this.argumentParser = argumentParser;
        }

        public override bool CheckAndNotify()
        {
            var isOnlyInstance = base.CheckAndNotify();

            // The base returns false when another instance runs; this launch then hands its link
            // to that instance.
            if (!isOnlyInstance && argumentParser.HasSchemeArgument)
            {
                // send lorvino url to the running app
                base.SendStringDataToRunningInstance(argumentParser.LorvinoSchemeUrl);
            }

            return isOnlyInstance;
        }

    }
    /// <summary>
    /// Each method resolves its view model interface from Caliburn's IoC, so the implementation and
    /// its lifetime come from the container registration. Where a method takes arguments, it passes
    /// them to the view model's initializer before returning it.
    /// </summary>
    public class PitchViewModelFactory : ViewModelFactory, IPitchViewModelFactory
    {
        public IPitchUpdateProgressDialogViewModel CreateUpdateProgressDialogViewModel()
        {
            return IoC.Get<IPitchUpdateProgressDialogViewModel>();
        }

        public IPitchTemplateDialogViewModel CreateTemplateSyncProgressDialogViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            var viewModel = IoC.Get<IPitchTemplateDialogViewModel>();
            // The view model is initialized before it is returned, so callers receive it already
            // bound to the given descriptor.
            viewModel.Initialize(lorvinoDescriptor);
            return viewModel;
        }

        public IPitchShareDialogViewModel CreatePitchShareDialogViewModel()
        {
            return IoC.Get<IPitchShareDialogViewModel>();
        }

        public IPitchLinkSetupDialogViewModel CreateLinkSetupDialogViewModel()
        {
            return IoC.Get<IPitchLinkSetupDialogViewModel>();
        }

        public IPitchPrivacyDialogViewModel CreatePitchPrivacyDialogViewModel(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow)
        {
            var viewModel = IoC.Get<IPitchPrivacyDialogViewModel>();
            viewModel.InitializeAsync(lorvinoDescriptor, showInEditorWindow);
            return viewModel;
        }

        public IPitchConflictResolutionViewModel CreateConflictResolutionViewModel(LorvinoDescriptor lorvinoDescriptor,
            bool showInLorvinoDialog, string lorvinoXmlToSave, PitchLorvinoCoeditSessionState coeditSessionStateToSave)
        {
            var viewModel = IoC.Get<IPitchConflictResolutionViewModel>();
            viewModel.Initialize(lorvinoDescriptor, showInLorvinoDialog, lorvinoXmlToSave, coeditSessionStateToSave);
            return viewModel;
        }

        public IPitchTrialExpiredDialogViewModel CreateTrialExpiredDialogViewModel(UserAccount userAccount, bool fromLogin)
        {
            var viewModel = IoC.Get<IPitchTrialExpiredDialogViewModel>();
            viewModel.Initialize(userAccount, fromLogin);
            return viewModel;
        }

        public IPitchLicenseExpiredDialogViewModel CreateLicenseExpiredDialogViewModel(UserAccount userAccount, bool fromLogin)
        {
            var viewModel = IoC.Get<IPitchLicenseExpiredDialogViewModel>();
            viewModel.Initialize(userAccount, fromLogin);
            return viewModel;
        }

        public IPitchExportPresentationDialogViewModel CreatePitchExportPresentationDialogViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            var viewModel = IoC.Get<IPitchExportPresentationDialogViewModel>();
            viewModel.InitializeAsync(lorvinoDescriptor);
            return viewModel;
        }

        public IPitchLinkDetailsDialogViewModel CreateLinkDetailsDialogViewModel(bool isParentEditor,
            LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link)
        {
            var viewModel = IoC.Get<IPitchLinkDetailsDialogViewModel>();
            viewModel.Initialize(isParentEditor, lorvinoDescriptor, link);
            return viewModel;
        }

        public IPitchPdfExportViewModel CreatePdfExportViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            var viewModel = IoC.Get<IPitchPdfExportViewModel>();
            viewModel.Initialize(lorvinoDescriptor);
            return viewModel;
        }

        public IPitchUpsellDialogViewModel CreateUpsellDialogViewModel(LorvinoDescriptor lorvinoDescriptor,
            Pitch.Models.Enums.UpsellDialogType upsellDialogType, Pitch.Models.Enums.UpsellDialogSource dialogSource)
        {
            var viewModel = IoC.Get<IPitchUpsellDialogViewModel>();
            viewModel.Initialize(lorvinoDescriptor, upsellDialogType, dialogSource);
            return viewModel;
        }
        
    }
}
