/*
 * Helpers for the Bluetooth code that map a WriteType to a GATT write option and add continuations
 * that absorb task faults, so they are never rethrown or reported as unobserved.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

using System;
using System.Threading.Tasks;
using Lorvino.Bluetooth.Model;

namespace Lorvino.Bluetooth
{
    public static class BluetoothExtensions
    {
        public static GattWriteOption AsGattWriteOption(this WriteType type)
        {
            // Any value other than WithResponse maps to WriteWithoutResponse.
            if (type != WriteType.WithResponse)
            {
                return GattWriteOption.WriteWithoutResponse;
            }

            return GattWriteOption.WriteWithResponse;
        }

        /// <summary>
        /// A canceled or faulted task yields default(T), for example null or 0, and a fault's
        /// exceptions are marked handled.
        /// </summary>
        public static Task<T> DefaultOnError<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    return task.Result;
                }

                if (t.IsFaulted)
                {
                    t.Exception.Flatten().Handle(_ => true);
                }

                return default(T);
            });
        }

        public static Task IgnoreException(this Task task)
        {
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    t.Exception.Flatten().Handle(_ => true);
                }
            });
        }
    }
}
