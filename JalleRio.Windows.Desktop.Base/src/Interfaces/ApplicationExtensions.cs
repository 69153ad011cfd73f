using System;
using System.Linq;
using System.Windows;
using JalleRio.Windows.Desktop.Utils.App;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// What the framework knows about the running <see cref="Application"/>.
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// The program's title; the process name when the application is not the framework's.
        /// </summary>
        public static string GetTitle(this Application application)
        {
            return (application as IPitchApplication)?.Title
                   ?? System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// The lorvino: link the program was started with, or null.
        /// </summary>
        public static string GetInitialSchemeUrl(this Application application)
        {
            return (application as IPitchApplication)?.InitialSchemeUrl;
        }

        public static void ClearInitialSchemeUrl(this Application application)
        {
            if (application is IPitchApplication pitchApplication)
            {
                pitchApplication.InitialSchemeUrl = null;
            }
        }

        /// <summary>
        /// True when the command line holds the acceptance-test switch.
        /// </summary>
        public static bool StartedByAcceptanceTest(this Application application)
        {
            return Environment.GetCommandLineArgs().Skip(1).Any(ArgumentParserBase.IsAcceptanceTestArgument);
        }
    }
}
