using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using Lorvino.Pitch.Interfaces;
using Microsoft.Win32;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// A desktop program receives Bluetooth LE advertisements only when COM lets the system
    /// call back into it: its executable needs an AppID entry with an access permission for the
    /// system accounts (HKLM, so it is written by an elevated launch of the program with the
    /// "register-bluetooth-permissions" switch).
    /// </summary>
    public class BluetoothPermissionRegistrator : IBluetoothPermissionRegistrator
    {
        public const string RegistrationSwitch = "--register-bluetooth-permissions";

        private const string AppIdKeyPath = @"SOFTWARE\Classes\AppID";
        private const string AppIdValueName = "AppID";
        private const string AccessPermissionValueName = "AccessPermission";

        /// <summary>
        /// Owner and group Administrators; full access for the principal self and Administrators,
        /// launch/access for System, AppContainers, Local Service and Network Service.
        /// </summary>
        private const string AccessPermissionSddl =
            "O:BAG:BAD:(A;;0x7;;;PS)(A;;0x3;;;SY)(A;;0x7;;;BA)(A;;0x3;;;AC)(A;;0x3;;;LS)(A;;0x3;;;NS)";

        private readonly IDialogDisplayer dialogDisplayer;
        private readonly ITranslationManager translationManager;

        public BluetoothPermissionRegistrator(IDialogDisplayer dialogDisplayer, ITranslationManager translationManager)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.translationManager = translationManager;
        }

        public bool IsBluetoothPermissionGranted
        {
            get
            {
                try
                {
                    using (var exeKey = Registry.LocalMachine.OpenSubKey($@"{AppIdKeyPath}\{ExecutableName}"))
                    {
                        if (!(exeKey?.GetValue(AppIdValueName) is string appId))
                        {
                            return false;
                        }

                        using (var appIdKey = Registry.LocalMachine.OpenSubKey($@"{AppIdKeyPath}\{appId}"))
                        {
                            return appIdKey?.GetValue(AccessPermissionValueName) is byte[];
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Asks over the presentation's editor whether to register, and if so runs the program
        /// elevated with <see cref="RegistrationSwitch"/> and waits for it.
        /// </summary>
        public async Task ShowApplyPermissionRegistrationDialogAsync(Lid lid)
        {
            var answer = await dialogDisplayer
                .ShowMessageStripeAsync(Translate("BluetoothPermissionRegistrationMessage"), Translate("BluetoothPermissionRegistrationTitle"))
                .WithParent(WindowId.CreateLorvinoWindowId(lid))
                .WithDefaultButton(Translate("BluetoothPermissionRegistrationAllow"))
                .WithCancelButton(Translate("BluetoothPermissionRegistrationCancel"));

            if (answer?.IsDefaultSelected != true)
            {
                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, RegistrationSwitch)
                {
                    UseShellExecute = true,
                    Verb = "runas"
                };
                using (var process = Process.Start(startInfo))
                {
                    await Task.Run(() => process?.WaitForExit());
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The user refused the elevation.
            }
        }

        /// <summary>
        /// Writes the AppID entries for the running executable. Needs administrator rights;
        /// returns false when they could not be written.
        /// </summary>
        public static bool RegisterBluetoothPermissions()
        {
            try
            {
                var appId = GetOrCreateAppId();
                var descriptor = new RawSecurityDescriptor(AccessPermissionSddl);
                var binaryDescriptor = new byte[descriptor.BinaryLength];
                descriptor.GetBinaryForm(binaryDescriptor, 0);

                using (var appIdKey = Registry.LocalMachine.CreateSubKey($@"{AppIdKeyPath}\{appId}"))
                using (var exeKey = Registry.LocalMachine.CreateSubKey($@"{AppIdKeyPath}\{ExecutableName}"))
                {
                    if (appIdKey == null || exeKey == null)
                    {
                        return false;
                    }

                    appIdKey.SetValue(AccessPermissionValueName, binaryDescriptor, RegistryValueKind.Binary);
                    exeKey.SetValue(AppIdValueName, appId, RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is System.Security.SecurityException || e is IOException || e is ArgumentException)
            {
                return false;
            }
        }

        private static string ExecutableName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        /// <summary>
        /// The AppID already registered for the executable, else a new one.
        /// </summary>
        private static string GetOrCreateAppId()
        {
            using (var exeKey = Registry.LocalMachine.OpenSubKey($@"{AppIdKeyPath}\{ExecutableName}"))
            {
                return exeKey?.GetValue(AppIdValueName) as string ?? Guid.NewGuid().ToString("B").ToUpperInvariant();
            }
        }

        private I18nString Translate(string key)
        {
            return new I18nString(() => translationManager.GetTranslation(key));
        }
    }
}
