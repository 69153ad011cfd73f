/*
 * Connects the editor to a mobile clicker over Bluetooth after checking platform support and
 * permission, and cancels by disconnecting the editor view model.
 */
#region

using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.ViewModels.Interfaces;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class MobileClickerConnectionProvider : EditorServiceProviderBase, IMobileClickerConnectionProvider
    {
        private readonly IBluetoothPermissionRegistrator bluetoothPermissionRegistrator;
        private readonly IBluetoothConnector bluetoothConnector;
        public MobileClickerConnectionProvider(
            IBluetoothPermissionRegistrator bluetoothPermissionRegistrator,
            IBluetoothConnector bluetoothConnector)
        {
            this.bluetoothPermissionRegistrator = bluetoothPermissionRegistrator;
            this.bluetoothConnector = bluetoothConnector;
        }

        public Task CancelConnectToMobileClicker()
        {
            EditorViewModel.Disconnect();
            return DummyTask;
        }

        public Task<bool> ConnectFirstMobileClicker(int stepIndex, int actionIndex)
        {
            // Returns false when Bluetooth is unsupported, and shows no dialog.
            if (!bluetoothConnector.IsSupported)
                return Task.FromResult(false);
            if (!bluetoothPermissionRegistrator.IsBluetoothPermissionGranted)
            {
                // The permission dialog is started but not awaited, and the call reports false, so
                // a later call is needed once permission is granted.
                bluetoothPermissionRegistrator.ShowApplyPermissionRegistrationDialogAsync(LorvinoDescriptor.Lid);
                return Task.FromResult(false);
            }
            
            // The step and action indices pass straight to the view model, and its result becomes
            // the task's value.
            return EditorViewModel.ConnectToBluetooth(stepIndex, actionIndex).ToTaskResult();
        }
    }
}
