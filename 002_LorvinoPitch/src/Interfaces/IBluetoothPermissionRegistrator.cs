/*
 * Reports whether Bluetooth permission is granted and asynchronously shows the dialog for applying
 * it, given a Lid.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IBluetoothPermissionRegistrator
    {
        bool IsBluetoothPermissionGranted { get; }

        Task ShowApplyPermissionRegistrationDialogAsync(Lid lid);
    }
}
