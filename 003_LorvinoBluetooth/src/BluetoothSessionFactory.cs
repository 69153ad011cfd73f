/*
 * Creates a BluetoothSession from a user id, oid and revision, passing all three through
 * unchanged.
 */
using Lorvino.Bluetooth.Base.Interfaces;
using JalleRio.Windows.Common.Models;

using System;

namespace Lorvino.Bluetooth
{
    public class BluetoothSessionFactory : IBluetoothSessionFactory
    {
        public IBluetoothSession CreateSession(UserId userId, Oid oid, UInt32 revision)
        {
            return new BluetoothSession(userId, oid, revision);
        }
    }
}
