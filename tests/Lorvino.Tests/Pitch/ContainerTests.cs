/*
 * Builds the dependency container the way the program does, leaving out the services that need
 * WPF, and checks it. BuildContainer registers the container itself and the application settings,
 * then the framework services. It then invokes the configurator's private Configure steps by
 * reflection in a fixed order, running RegisterApplicationUtilsWithoutWpf in the null slot.
 * CheckingContainer records every constructor parameter that activation receives as null, and
 * flags WPF services separately. One test resolves every registration; the other runs the
 * application initializer. HomeScreenTests reuses BuildContainer and Replace.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System;
using Caliburn.Micro;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Desktop.Utils.App;
using Lorvino.Pitch.Interfaces.IO;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Core.Models.Platform;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.App;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Utils.Font;
using Lorvino.Pitch.Utils.IO;
using Lorvino.Pitch.Utils.Interfaces;
using Lorvino.Pitch.Utils.Localization;
using Lorvino.Pitch.Utils.Sync;
using Lorvino.Pitch.Utils.TemplateUpdate;
using Lorvino.Pitch.Utils.UI;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Pitch.ViewModels.UserControls;
using Lorvino.Pitch.ViewModels;
using Xunit;

namespace Lorvino.Tests.Pitch
{
    /// <summary>
    /// The container as the program builds it (AppBootstrapper.Configure, then the configurator), less
    /// what needs WPF: the window manager and Application.Current.
    /// </summary>
    public class ContainerTests
    {
        /// <summary>
        /// The window manager and the application object, which are WPF objects.
        /// </summary>
        private static readonly Type[] WpfServices = { typeof(IPitchLorvinoWindowManager), typeof(ILorvinoWindowManager), typeof(IWindowManager), typeof(IPitchApplication) };

        /// <summary>
        /// Registers the pack scheme only when it is missing, so building Uri objects with pack:
        /// addresses does not throw without WPF loaded.
        /// </summary>
        static ContainerTests()
        {
            // WPF registers its pack: scheme when it loads; the view models' image addresses use it.
            if (!UriParser.IsKnownScheme("pack")) UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        [Fact]
        public void EveryRegisteredServiceIsConstructible()
        {
            var container = BuildContainer();
            // Reads SimpleContainer's private "entries" list by reflection, then each entry's
            // Service and Key fields, so this relies on those field names.
            var entries = (IList)typeof(SimpleContainer).GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container);
            var failures = new List<string>();
            var stopped = new List<string>();
            // ToList iterates over a snapshot of the registrations.
            foreach (var entry in entries.Cast<object>().ToList())
            {
                var service = (Type)entry.GetType().GetField("Service").GetValue(entry);
                // Reset for each entry, so a WPF null is charged to the service being resolved
                // now.
                container.GotWpfNull = false;
                try
                {
                    container.GetInstance(service, (string)entry.GetType().GetField("Key").GetValue(entry));
                }
                catch (Exception e)
                {
                    // A WPF type-load error, or a null WPF argument, counts as stopped rather than
                    // failed.
                    if (IsWpf(e) || container.GotWpfNull) stopped.Add(service.Name);
                    else failures.Add($"{service.Name}: {e.GetBaseException()}");
                }
            }

            // Non-WPF null arguments count as failures even when the resolution itself succeeded.
            failures.AddRange(container.MissingArguments);
            Console.WriteLine("Stopped by WPF: " + string.Join(", ", stopped));
            // Distinct, because a shared dependency resolved many times records the same missing
            // argument repeatedly.
            Assert.True(failures.Count == 0, string.Join("\n", failures.Distinct()));
        }

        [Fact]
        public async Task TheApplicationInitializerRunsToItsEnd()
        {
            var container = BuildContainer();
            // Cast to the concrete type to reach CacheEditorFiles.
            var initializer = (PitchApplicationInitializer)container.GetInstance<IApplicationInitializer>();

            initializer.Initialize();
            initializer.CacheEditorFiles();
            container.GetInstance<ISystemInfoProvider>().Initialize();
            await container.GetInstance<IApplicationDataUpdater>().UpdateDataAsync();
            // Passes only if none of these calls activated a type with a null constructor
            // argument.
            Assert.Empty(container.MissingArguments);
        }

        internal static CheckingContainer BuildContainer()
        {
            var container = new CheckingContainer();
            // Registers the container as SimpleContainer, so services that ask for it receive this
            // same checking instance.
            container.Instance<SimpleContainer>(container);
            // Settings.Default is fetched from the Pitch assembly by reflection and registered as
            // ApplicationSettingsBase.
            container.RegisterInstance(typeof(System.Configuration.ApplicationSettingsBase), null,
                typeof(PitchAppScheme).Assembly.GetType("Lorvino.Pitch.Properties.Settings").GetProperty("Default").GetValue(null));
            FrameworkServices.Register(container);
            var configurator = new PitchBootstrapperConfigurator(container);
            foreach (var step in new[] { "ConfigureLorvinoUtils", null, "ConfigurePitchEditor", "ConfigureFunctionalities", "ConfigureViewModels",
                         "ConfigureUpdate", "ConfigureDialogs", "ConfigurePreferences", "ConfigureMenu", "ConfigureServices" })
            {
                if (step == null) RegisterApplicationUtilsWithoutWpf(container);
                else typeof(PitchBootstrapperConfigurator).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(configurator, null);
            }

            // Added after all steps: a child-window monitor whose observables never emit.
            container.Instance<IChildWindowStatusMonitor>(new NoChildWindows());
            return container;
        }

        /// <summary>
        /// ConfigureApplicationUtils less its WPF part (the window manager, Application.Current),
        /// which Mono cannot load: the method stops before its first registration.
        /// </summary>
        private static void RegisterApplicationUtilsWithoutWpf(SimpleContainer container)
        {
            // The non-WPF registrations in one chain. Singleton entries share one instance;
            // PerRequest entries build a new one on each resolution.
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
                .Singleton<ISystemInfoProvider, SystemInfoProvider>()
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
        /// Mono fails to load a type that names a WPF type, or the WPF assembly itself.
        /// </summary>
        private static bool IsWpf(Exception e) => e.GetBaseException() is TypeLoadException || e.GetBaseException().Message.Contains("PresentationFramework");

        /// <summary>
        /// An inert monitor: no child window opens or closes, and none is reported open.
        /// </summary>
        private class NoChildWindows : IChildWindowStatusMonitor
        {
            public IObservable<WindowId> ChildWindowOpened => Observable.Never<WindowId>();
            public IObservable<WindowId> ChildWindowClosed => Observable.Never<WindowId>();
            public bool IsAnyChildWindowOpened => false;
        }

        internal class CheckingContainer : SimpleContainer
        {
            /// <summary>
            /// Entries have the form "Type(ParameterType)" and accumulate over the container's
            /// whole life.
            /// </summary>
            public List<string> MissingArguments { get; } = new List<string>();

            public bool GotWpfNull { get; set; }

            /// <summary>
            /// Puts the instance in place of what the program registers for T.
            /// </summary>
            public void Replace<T>(T instance)
            {
                // Removes the registration for T under the null key, then registers the instance,
                // so resolving T returns it.
                this.UnregisterHandler<T>(null);
                this.Instance(instance);
            }

            protected override object ActivateInstance(Type type, object[] args)
            {
                // Picks the first constructor whose parameter count equals the supplied arguments
                // and matches parameters to arguments by position.
                var parameters = type.GetConstructors().First(c => c.GetParameters().Length == args.Length).GetParameters();
                foreach (var parameter in parameters.Where((_, i) => args[i] == null))
                {
                    // A null WPF service only sets the flag; any other null is recorded as
                    // missing.
                    if (WpfServices.Contains(parameter.ParameterType)) GotWpfNull = true;
                    else MissingArguments.Add($"{type.Name}({parameter.ParameterType.Name})");
                }

                // Construction still proceeds with the nulls, so the check does not change what
                // gets built.
                return base.ActivateInstance(type, args);
            }
        }
    }
}
