using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The WPF application of a program of the framework. At startup it creates the program's
    /// bootstrapper (the one concrete <see cref="AppBootstrapper"/> in the program's assembly),
    /// which shows the main shell; at exit it saves the program's settings.
    /// </summary>
    public abstract class LorvinoApplicationBase : Application
    {
        public abstract string Title { get; }

        public abstract ImageSource AppIcon { get; }

        /// <summary>
        /// Bring the main window in front of other programs' windows once it is shown.
        /// </summary>
        public bool BringToFrontAfterStart { get; set; }

        protected abstract ApplicationSettingsBase Settings { get; }

        /// <summary>
        /// The program's settings, which the bootstrapper puts in the container.
        /// </summary>
        internal ApplicationSettingsBase ProgramSettings => Settings;

        /// <summary>
        /// Loads the program's application markup. The markup compiler writes its own
        /// InitializeComponent only for markup with content (resources, start page, events);
        /// without content there is nothing to load.
        /// </summary>
        public void InitializeComponent()
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The bootstrapper handles the Startup event, so it must exist before it is raised.
            CreateBootstrapper();

            base.OnStartup(e);

            if (BringToFrontAfterStart)
            {
                BringMainWindowToFront();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings?.Save();
            base.OnExit(e);
        }

        protected virtual AppBootstrapper CreateBootstrapper()
        {
            var bootstrapperType = GetLoadableTypes(GetType().Assembly)
                .Single(type => typeof(AppBootstrapper).IsAssignableFrom(type) && !type.IsAbstract);
            return (AppBootstrapper)Activator.CreateInstance(bootstrapperType);
        }

        private void BringMainWindowToFront()
        {
            var window = MainWindow;
            if (window == null)
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null).ToArray();
            }
        }
    }
}
