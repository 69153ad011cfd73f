/*
 * Builds a session from a UserId, an Oid and a revision number.
 */
using JalleRio.Windows.Common.Models;

namespace Lorvino.Bluetooth.Base.Interfaces
{
    public interface IBluetoothSessionFactory
    {
        IBluetoothSession CreateSession(UserId userId, Oid oid, uint revision);
    }
}
