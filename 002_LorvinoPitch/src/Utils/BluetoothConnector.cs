/*
 * Creates Bluetooth sessions through a factory loaded at run time from a separate assembly in a
 * Bluetooth folder beside the executing assembly. Support is fixed once at construction from the
 * environment's Windows version check. The factory is resolved lazily on the first Connect, so the
 * assembly is loaded only when a session is first requested. When support is off, loading throws,
 * or no type matches, Connect returns null instead of throwing.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Desktop.Utils;
using System;
using System.IO;
using System.Reflection;
using Lorvino.Bluetooth.Base.Interfaces;

namespace Lorvino.Pitch.Utils
{
    public sealed class BluetoothConnector : IBluetoothConnector
    {
        public bool IsSupported { get; }

        private Lazy<IBluetoothSessionFactory> bluetoothSessionFactory;

        public BluetoothConnector(IEnvironmentInfoProvider environmentInfoProvider)
        {
            IsSupported = environmentInfoProvider.IsWindows10CreatorsOrHigher;
            bluetoothSessionFactory = new Lazy<IBluetoothSessionFactory>(InitializeConnector);
        }

        private IBluetoothSessionFactory InitializeConnector()
        {
            if (!IsSupported)
            {
                return null;
            }

            try
            {
                // Takes the first type whose interfaces include one with the factory interface's
                // full name. Any exception is swallowed, so the Lazy caches null and does not
                // retry.
                foreach (var type in Assembly.LoadFrom(Path.Combine(AssemblyHelper.GetExecutingAssemblyDirectoryPath(), "Bluetooth", "Lorvino.Bluetooth.dll")).GetTypes())
                {
                    if (type.GetInterface(typeof(IBluetoothSessionFactory).FullName) != null)
                    {
                        return (IBluetoothSessionFactory)Activator.CreateInstance(type);
                    }
                }
            }
            catch
            {
                // we don't want to crash here, since the assembly can be optional
            }

            return null;
        }

        public IBluetoothSession Connect(UserId userId, Oid oid, uint revision)
        {
            return bluetoothSessionFactory.Value?.CreateSession(userId, oid, revision);
        }
    }
}
