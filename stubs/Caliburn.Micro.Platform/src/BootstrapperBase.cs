// Stand-in for the WPF platform part of Caliburn.Micro (not served here): starts the framework for a WPF application (assemblies, IoC, platform provider, application events).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        private bool isInitialized;

        /// <summary>
        /// Sets the WPF platform provider and, outside the designer, starts the runtime; only the
        /// first call counts.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized) return;
            isInitialized = true;
            PlatformProvider.Current = new XamlPlatformProvider();
            if (View.InDesignMode) return;
            StartRuntime();
        }

        /// <summary>
        /// Registers the assemblies, hooks the application, runs Configure and routes IoC to this
        /// bootstrapper.
        /// </summary>
        private void StartRuntime()
        {
            AssemblySource.Instance.AddRange(SelectAssemblies());
            var application = Application.Current;
            if (application != null)
            {
                application.Startup += OnStartup;
                application.Exit += OnExit;
            }
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        /// <summary>
        /// Where the container is set up.
        /// </summary>
        protected abstract void Configure();

        /// <summary>
        /// The assemblies views and view models are looked for in.
        /// </summary>
        protected abstract IEnumerable<Assembly> SelectAssemblies();

        protected abstract object GetInstance(Type service, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type service);

        protected abstract void BuildUp(object instance);

        protected abstract void OnStartup(object sender, StartupEventArgs e);

        protected abstract void OnExit(object sender, EventArgs e);

        /// <summary>
        /// Shows the view model of that type (from IoC) in a window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null));
        }
    }
}
