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

        protected Application Application { get; set; }

        /// <summary>Sets the WPF platform provider and, outside the designer, starts the runtime; only the first call counts.</summary>
        public void Initialize()
        {
            if (isInitialized) return;
            isInitialized = true;
            PlatformProvider.Current = new XamlPlatformProvider();
            if (View.InDesignMode) return;
            StartRuntime();
        }

        /// <summary>Registers the assemblies, hooks the application, runs Configure and routes IoC to this bootstrapper.</summary>
        protected virtual void StartRuntime()
        {
            AssemblySource.Instance.AddRange(SelectAssemblies());
            Application = Application.Current;
            if (Application != null) PrepareApplication();
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.Exit += OnExit;
        }

        /// <summary>Where the container is set up.</summary>
        protected virtual void Configure()
        {
        }

        /// <summary>The assemblies views and view models are looked for in.</summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service == typeof(IWindowManager) ? typeof(WindowManager) : service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>Shows the view model of that type (from IoC) in a window.</summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null));
        }
    }
}
