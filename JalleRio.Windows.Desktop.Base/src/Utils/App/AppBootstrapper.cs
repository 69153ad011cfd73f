using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The Caliburn.Micro bootstrapper of a program of the framework: it builds the container
    /// (the framework's services here, the program's in the program's override of
    /// <see cref="Configure"/>), binds dialog view models to their views, shows the main shell
    /// and hands it the strings later launches send (<see cref="SingleInstance"/>).
    /// </summary>
    public abstract class AppBootstrapper : BootstrapperBase
    {
        public const string FrameworkViewsNamespace = "JalleRio.Windows.Desktop.Views";

        private IDisposable stringDataSubscription;

        protected AppBootstrapper()
        {
            Initialize();
        }

        protected SimpleContainer Container { get; private set; }

        /// <summary>
        /// Dialog view models whose view is not found by name; a program adds its own to the
        /// framework's.
        /// </summary>
        public virtual Dictionary<Type, Type> InitializeDialogViewModelViewBindings()
        {
            return new Dictionary<Type, Type>
            {
                { typeof(MessageBoxViewModel), typeof(MessageBoxView) }
            };
        }

        protected override void Configure()
        {
            Container = new SimpleContainer();
            Container.Instance(Container);
            Container.Instance((Application.Current as LorvinoApplicationBase)?.ProgramSettings);
            FrameworkServices.Register(Container);

            DialogViewBindings.Set(InitializeDialogViewModelViewBindings());
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // The framework's view models (JalleRio.Windows.Core.ViewModels.*) use the program's
            // view when it has one, else the framework's.
            var baseNamespace = Container.GetInstance<IBaseNamespaceProvider>()?.BaseNamespace;
            if (!string.IsNullOrEmpty(baseNamespace))
            {
                ViewLocator.AddNamespaceMapping("JalleRio.Windows.Core.ViewModels", baseNamespace + ".Views", "View");
            }

            ViewLocator.AddNamespaceMapping("JalleRio.Windows.Core.ViewModels", FrameworkViewsNamespace, "View");

            // A program adds its own naming rules after this method, so the main shell is shown
            // once the program's OnStartup has returned.
            Execute.BeginOnUIThread(() =>
            {
                DisplayRootViewFor<IMainShellViewModel>();
                Container.GetInstance<IMainShellViewModel>().AfterStartup();
            });

            stringDataSubscription = SingleInstance.StringDataReceived
                .Subscribe(data => Execute.OnUIThread(() =>
                    (Container.GetInstance<IMainShellViewModel>() as MainShellViewModel)?.AcceptStringDataAsync(data).Forget()));
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            stringDataSubscription?.Dispose();
            Container.GetInstance<IApplicationFinalizer>()?.OnApplicationExit();
        }

        protected override object GetInstance(Type service, string key)
        {
            var instance = Container.GetInstance(service, key);
            if (instance != null)
            {
                return instance;
            }

            throw new InvalidOperationException($"Nothing is registered for {service?.FullName} {key}".TrimEnd());
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return Container.GetAllInstances(service);
        }

        protected override void BuildUp(object instance)
        {
            Container.BuildUp(instance);
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly, typeof(AppBootstrapper).Assembly };
        }

        /// <summary>
        /// The element's data context when it is a <typeparamref name="T"/>, else null.
        /// </summary>
        protected static T FindDataContextType<T>(DependencyObject target) where T : class
        {
            switch (target)
            {
                case FrameworkElement element:
                    return element.DataContext as T;
                case FrameworkContentElement contentElement:
                    return contentElement.DataContext as T;
                default:
                    return null;
            }
        }
    }
}
