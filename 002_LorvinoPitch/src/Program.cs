/*
 * Process entry point that decides which role this run plays. Installer events are handled first,
 * and the Bluetooth-registration mode exits before CEF is touched. CEF then either runs this
 * process as a helper subprocess and returns its exit code, or returns -1 and lets the main app go
 * on. The main app starts only if the single-instance check allows it, then initializes CEF with
 * logging and optional remote debugging and runs the WPF application. An exception in the CEF or
 * app stages is reported as a crash and gives exit code -1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.App;
using Lorvino.Pitch.Utils.Update;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Desktop.Cef.Utils;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using Xilium.CefGlue;

namespace Lorvino.Pitch
{
    internal class Program
    {
        private const string UniqueId = "2DD0F2F9-CE8D-4F60-A62B-B291713DF947";

        [STAThread]
        public static int Main(string[] args)
        {
            // This is here so the application exits correctly during application installation and uninstallation, doesn't use anything dynamic
            SquirrelUpdateManagerFactory.HandleSquirrelEvents();

            var assemblyDirectoryPath = AssemblyHelper.GetExecutingAssemblyDirectoryPath();
            // The working directory becomes the executable's folder so relative paths, such as the
            // browser subprocess name below, resolve there rather than where the app was launched
            // from.
            if (!string.IsNullOrEmpty(assemblyDirectoryPath))
                Directory.SetCurrentDirectory(assemblyDirectoryPath);

            var argumentParser = new PitchArgumentParser();
            argumentParser.Parse(args);

            #region Start modes which don't need CEF initialization

            if (argumentParser.IsBluetoothPermissionsRegistrationNeeded)
            {
                return BluetoothPermissionRegistrator.RegisterBluetoothPermissions() ? 0 : -1;
            }

            #endregion

            // Declared outside the try so the same arguments and app object reach
            // CefRuntime.Initialize later.
            CefMainArgs cefArgs;
            CefApp cefApp;

            try
            {
                CefRuntime.Load();

                cefArgs = new CefMainArgs(args);
                cefApp = new WpfCefApp();

                var exitCode = CefRuntime.ExecuteProcess(cefArgs, cefApp, IntPtr.Zero);

                // -1 marks the main browser process; any other value is the exit code of a
                // finished CEF subprocess.
                if (exitCode != -1)
                {
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                new PitchCrashReporting().ReportCrash(ex);
                return -1;
            }

            using (var uniqueInstance = new PitchSingleInstance(UniqueId, argumentParser))
            {
                try
                {
                    var shouldWeStartTheWholeApp = uniqueInstance.CheckAndNotify();
                    // A false result means this process should not start the app, so it exits with
                    // 0.
                    if (!shouldWeStartTheWholeApp) return 0;

                    CefLoggingHelper.DeleteOldLogFiles();

                    var logConfig = CefLoggingHelper.GetLogConfig();

                    var cefSettings = new CefSettings
                    {
                        SingleProcess = false,
                        MultiThreadedMessageLoop = true,
                        BrowserSubprocessPath = @"JalleRio.Windows.Desktop.Cef.Render.exe",
                        LogSeverity = logConfig.LogSeverity,
                        LogFile = logConfig.LogFilePath
                    };

                    // Remote debugging, and the separate user data folder with it, only apply when
                    // a positive port was passed.
                    if (argumentParser.RemoteDebuggingPort > 0)
                    {
                        cefSettings.RemoteDebuggingPort = argumentParser.RemoteDebuggingPort;
                        cefSettings.UserDataPath = argumentParser.UserDataDir;
                    }

                    CefRuntime.Initialize(cefArgs, cefSettings, cefApp, IntPtr.Zero);
                }
                catch (Exception ex)
                {
                    new PitchCrashReporting().ReportCrash(ex);
                    return -1;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                var app = new PitchApp();

                app.InitializeComponent();
                app.InitialSchemeUrl = argumentParser.LorvinoSchemeUrl;
                app.AdditionalEditorFeatureList = argumentParser.AdditionalEditorFeatureList;
                app.BringToFrontAfterStart = argumentParser.BringToFrontAfterStart;

                try
                {
                    app.Run();
                }
                catch (Exception ex)
                {
                    new PitchCrashReporting().ReportCrash(ex);
                    return -1;
                }
            }

            return 0;
        }
    }
}
