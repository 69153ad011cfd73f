/*
 * Abstracts a Bluetooth link: check IsSupported, then Connect with a user, Oid and revision to get
 * a session.
 */
using Lorvino.Bluetooth.Base.Interfaces;
using JalleRio.Windows.Common.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IBluetoothConnector
    {
        bool IsSupported { get; }

        IBluetoothSession Connect(UserId userId, Oid oid, uint revision);
    }
}
