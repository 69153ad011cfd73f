/*
 * Wraps a native clicker handle from Lorvino.Bluetooth.Wrapper.dll. The constructor creates the
 * handle and registers managed read, write, connection and navigation-command callbacks, and
 * Dispose closes and deinitializes it. Bluetooth events from the caller (connection finished,
 * updates, write results, command changes, close) are not passed to native code directly. They are
 * queued as tasks on a private BluetoothClickerTaskScheduler, so they reach the handle one at a
 * time, in queue order, on that scheduler's single thread. Incoming native reads and writes are
 * turned into a Guid plus a byte array and handed to the async Func callbacks, whose faults are
 * swallowed, while GetCharacteristics, GetServiceUuid and AdvertisingId call native code on the
 * calling thread.
 */
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Lorvino.Bluetooth.Model;
using JalleRio.Windows.Common.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Lorvino.Bluetooth
{
    internal sealed class BluetoothClicker : IDisposable
    {
        /// <summary>
        /// Caller callbacks that readHandler and writeHandler forward to after converting the raw
        /// id and chunk pointers into managed values.
        /// </summary>
        private readonly Func<Guid, Task> readHandlerCallback;
        private readonly Func<Guid, byte[], Task> writeHandlerCallback;
        private readonly Action serverClickerConnectedHandlerCallback;
        private readonly Action serverClickerFailedToConnectHandlerCallback;
        private readonly Action serverClickerDisconnectedHandlerCallback;

        /// <summary>
        /// The native side keeps only function pointers to these delegates; holding them in fields
        /// keeps them reachable, and so not collected, for as long as this object lives.
        /// </summary>
        private readonly ReadHandlerCallback readHandler;
        private readonly WriteHandlerCallback writeHandler;
        private readonly BluetoothClickerTaskScheduler taskScheduler;
        private readonly NavigationCommandListenerCallback navigationCommandListenerCallback;
        /// <summary>
        /// Native handle returned by iop_InitializeClicker; every instance call into the wrapper
        /// takes it, and it must not be used after iop_DeinitializeClicker runs in Dispose.
        /// </summary>
        private readonly IntPtr clicker;

        /// <summary>
        /// Values for isDisposed, which moves from NOTCALLED to CALLED once and never back.
        /// </summary>
        private const Int32 NOTCALLED = 0;
        private const Int32 CALLED = 1;

        private Int64 isDisposed;

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern String iop_GetAdvertisingID(IntPtr clicker);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_HandleBluetoothConnectionFinished(IntPtr clicker);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_HandleBluetoothWriteSucceeded(IntPtr ptr, IntPtr characteristic);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_HandleBluetoothWriteFailed(IntPtr ptr, IntPtr characteristic);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_CloseConnection(IntPtr ptr);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr iop_InitializeClicker(
          Int32 userId,
          String oid, UInt32 revision,
          ReadHandlerCallback readHandlerCallback,
          WriteHandlerCallback writeHandlerCallback,
          Action serverClickerConnectedHandlerCallback,
          Action serverClickerFailedToConnectHandlerCallback,
          Action serverClickerDisconnectedHandlerCallback);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr iop_GetCharacteristics(IntPtr ptr, out Int32 len);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr iop_GetServiceUUID(IntPtr ptr);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr iop_GetANavigationCommand();

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_ChangeNavigationCommand(IntPtr ptr, IntPtr command);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_HandleBluetoothUpdate(IntPtr ptr, IntPtr characteristic, IntPtr chunk, Int32 chunkLength);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_SetNavigationCommandListener(IntPtr ptr, NavigationCommandListenerCallback callback);

        [DllImport("Lorvino.Bluetooth.Wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void iop_DeinitializeClicker(IntPtr ptr);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate void NavigationCommandListenerCallback(NavigationCommandStruct navigationCommand);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ReadHandlerCallback(IntPtr id, Int32 idSize);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void WriteHandlerCallback(IntPtr id, Int32 idSize, IntPtr chunk, Int32 chunkSize);

        /// <summary>
        /// Interlocked.Read gives an atomic 64-bit read even in a 32-bit process, so native
        /// callback threads see the flag Dispose sets without a torn value.
        /// </summary>
        private Boolean IsDisposed => Interlocked.Read(ref isDisposed) == CALLED;

        public BluetoothClicker(
          UserId userId,
          Oid oid,
          UInt32 revision,
          Func<Guid, Task> readHandlerCallback,
          Func<Guid, Byte[], Task> writeHandlerCallback,
          NavigationCommandListenerCallback navigationCommandListenerCallback,
          Action serverClickerConnectedHandlerCallback,
          Action serverClickerFailedToConnectHandlerCallback,
          Action serverClickerDisconnectedHandlerCallback)
        {
            UserId = userId;
            Oid = oid;
            Revision = revision;
            this.readHandlerCallback = readHandlerCallback;
            this.writeHandlerCallback = writeHandlerCallback;
            this.navigationCommandListenerCallback = navigationCommandListenerCallback;
            this.serverClickerConnectedHandlerCallback = serverClickerConnectedHandlerCallback;
            this.serverClickerFailedToConnectHandlerCallback = serverClickerFailedToConnectHandlerCallback;
            this.serverClickerDisconnectedHandlerCallback = serverClickerDisconnectedHandlerCallback;

            taskScheduler = new BluetoothClickerTaskScheduler();
            // Converts the native id buffer to a Guid by rendering the bytes as hex without dashes
            // and parsing that text, so the byte order is kept as given: bytes 00 11 22 33 ...
            // give a Guid whose text starts 00112233. Guid.Parse needs 32 hex digits, so idSize
            // must be 16. Once disposed, a call returns before any native memory is read.
            readHandler = new ReadHandlerCallback(async (id, idSize) =>
            {
                if (IsDisposed)
                {
                    return;
                }

                var bytes = new Byte[idSize];
                Marshal.Copy(id, bytes, 0, idSize);
                var value = BitConverter.ToString(bytes).Replace("-", "");
                // IgnoreException absorbs a fault of the caller's Task, so it never surfaces as
                // unobserved.
                await readHandlerCallback.Invoke(Guid.Parse(value)).IgnoreException();
            });

            // The id is converted as in readHandler; the chunk is copied into a managed array
            // first, so the callback gets its own copy, independent of the native buffer.
            writeHandler = new WriteHandlerCallback(async (id, idSize, chunk, chunkSize) =>
            {
                if (IsDisposed)
                {
                    return;
                }

                var bytes = new Byte[idSize];
                Marshal.Copy(id, bytes, 0, idSize);

                var chunkBytes = new Byte[chunkSize];
                Marshal.Copy(chunk, chunkBytes, 0, chunkSize);

                var value = BitConverter.ToString(bytes).Replace("-", "");
                await writeHandlerCallback.Invoke(Guid.Parse(value), chunkBytes).IgnoreException();
            });

            // Native code receives the readHandler and writeHandler wrappers rather than the Func
            // callbacks, while the three Action callbacks are passed straight through and so run
            // without the IsDisposed check.
            clicker = iop_InitializeClicker(userId.IntegerValue, oid.Value, revision, readHandler, writeHandler, serverClickerConnectedHandlerCallback, serverClickerFailedToConnectHandlerCallback, serverClickerDisconnectedHandlerCallback);
            // Registered only after the handle exists because it needs the handle; this listener
            // is also called without the disposed check.
            iop_SetNavigationCommandListener(clicker, navigationCommandListenerCallback);
        }

        public UserId UserId { get; }

        public Oid Oid { get; }

        public UInt32 Revision { get; }

        /// <summary>
        /// Queried from native code on each read, on the calling thread rather than the scheduler;
        /// the marshaler copies the returned ANSI string into a managed String.
        /// </summary>
        public String AdvertisingId => iop_GetAdvertisingID(clicker);

        /// <summary>
        /// Only the scheduled task in HandleBluetoothConnectionFinished sets Connected, and only
        /// CloseConnection sets Closed; until then it holds the enum's default value.
        /// </summary>
        public ClickerState State { get; private set; }

        public void Dispose()
        {
            // Exchange lets the body run once even if Dispose is called repeatedly or
            // concurrently, and later calls see CALLED and do nothing; from here on the native
            // read and write handlers return early.
            if (Interlocked.Exchange(ref isDisposed, CALLED) == NOTCALLED)
            {
                // A clicker that never reached Connected, or was already closed, gets no second
                // close queued.
                if (State == ClickerState.Connected)
                {
                    CloseConnection();
                }

                // The scheduler is disposed first: it runs the tasks still queued, the close among
                // them, and takes no more, so none of them reaches the handle once deinitialized.
                taskScheduler.Dispose();
                iop_DeinitializeClicker(clicker);
            }
        }

        public void HandleBluetoothConnectionFinished()
        {
            AddTaskToScheduler(() =>
            {
                iop_HandleBluetoothConnectionFinished(clicker);
                // State becomes Connected only after the native call returns on the scheduler
                // thread, and not once a close has been requested.
                if (State != ClickerState.Closed)
                {
                    State = ClickerState.Connected;
                }
            });
        }

        /// <summary>
        /// Both arrays are copied into unmanaged memory on the scheduler thread and freed right
        /// after the native call returns, so the buffers exist only for that call. Marshal.SizeOf
        /// of a byte is 1, so a 20-byte chunk gets a 20-byte buffer.
        /// </summary>
        public void HandleBluetoothUpdate(Byte[] characteristic, Byte[] chunk)
        {
            AddTaskToScheduler(() =>
            {
                // An empty characteristic or chunk makes the [0] index throw inside the task; the
                // fault is swallowed and iop_HandleBluetoothUpdate is not called.
                var characteristicPtr = Marshal.AllocHGlobal(Marshal.SizeOf(characteristic[0]) * characteristic.Length);
                Marshal.Copy(characteristic, 0, characteristicPtr, characteristic.Length);

                var chunkPtr = Marshal.AllocHGlobal(Marshal.SizeOf(chunk[0]) * chunk.Length);
                Marshal.Copy(chunk, 0, chunkPtr, chunk.Length);

                iop_HandleBluetoothUpdate(clicker, characteristicPtr, chunkPtr, chunk.Length);

                Marshal.FreeHGlobal(characteristicPtr);
                Marshal.FreeHGlobal(chunkPtr);
            });
        }

        /// <summary>
        /// The native close is queued behind work already scheduled, but State changes to Closed at
        /// once on the calling thread, before that close runs.
        /// </summary>
        public void CloseConnection()
        {
            AddTaskToScheduler(() => iop_CloseConnection(clicker));
            State = ClickerState.Closed;
        }

        /// <summary>
        /// The command is converted to its native struct on the scheduler thread, copied into a
        /// buffer sized by Marshal.SizeOf, and that buffer is freed once
        /// iop_ChangeNavigationCommand returns.
        /// </summary>
        public void ChangeNavigationCommand(NavigationCommand command)
        {
            AddTaskToScheduler(() =>
            {
                var nativeNavigationCommand = command.GetNativeStruct();
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(nativeNavigationCommand));
                Marshal.StructureToPtr(nativeNavigationCommand, ptr, true);
                iop_ChangeNavigationCommand(clicker, ptr);
                Marshal.FreeHGlobal(ptr);
            });
        }

        /// <summary>
        /// Only the characteristic bytes are passed, without a length, in a buffer that lives for
        /// the native call alone; an empty array throws at the [0] index inside the task and the
        /// fault is swallowed.
        /// </summary>
        public void HandleBluetoothWriteSucceeded(Byte[] characteristic)
        {
            AddTaskToScheduler(() =>
            {
                var value = Marshal.AllocHGlobal(Marshal.SizeOf(characteristic[0]) * characteristic.Length);
                Marshal.Copy(characteristic, 0, value, characteristic.Length);
                iop_HandleBluetoothWriteSucceeded(clicker, value);
                Marshal.FreeHGlobal(value);
            });
        }

        /// <summary>
        /// Same buffer handling as HandleBluetoothWriteSucceeded, differing only in the native
        /// entry point it calls.
        /// </summary>
        public void HandleBluetoothWriteFailed(Byte[] characteristic)
        {
            AddTaskToScheduler(() =>
            {
                var value = Marshal.AllocHGlobal(Marshal.SizeOf(characteristic[0]) * characteristic.Length);
                Marshal.Copy(characteristic, 0, value, characteristic.Length);
                iop_HandleBluetoothWriteFailed(clicker, value);
                Marshal.FreeHGlobal(value);
            });
        }

        /// <summary>
        /// Runs synchronously on the calling thread. The native call returns a contiguous block of
        /// len descriptors, and each one is read at offset structSize * i, so with a 12-byte struct
        /// the third starts 24 bytes in. The block is released with FreeCoTaskMem, so the native
        /// allocation must match it; with len 0 the list is empty.
        /// </summary>
        public IEnumerable<CharacteristicDescriptor> GetCharacteristics()
        {
            var list = new List<CharacteristicDescriptor>();
            var len = 0;
            var structSize = Marshal.SizeOf(typeof(CharacteristicDescriptor));
            var charList = iop_GetCharacteristics(clicker, out len);

            for (var i = 0; i < len; i++)
            {
                var ptr = new IntPtr(charList.ToInt64() + structSize * i);
                var chr = (CharacteristicDescriptor)Marshal.PtrToStructure(ptr, typeof(CharacteristicDescriptor));
                list.Add(chr);
            }

            Marshal.FreeCoTaskMem(charList);
            return list;
        }

        /// <summary>
        /// Copies exactly 16 bytes, the size of a GUID, then frees the native buffer with
        /// FreeCoTaskMem; the bytes are returned in native order, without Guid conversion.
        /// </summary>
        public Byte[] GetServiceUuid()
        {
            var uuidSize = 16; // Size(GUID) = 16
            Byte[] buffer = new Byte[uuidSize];
            var ptr = iop_GetServiceUUID(clicker);
            Marshal.Copy(ptr, buffer, 0, uuidSize);
            Marshal.FreeCoTaskMem(ptr);
            return buffer;
        }

        /// <summary>
        /// Fire-and-forget: the task runs later on the scheduler's single thread, after earlier
        /// queued tasks, and IgnoreException swallows its faults, so callers never learn of a
        /// failure. After the scheduler is disposed, the task is dropped and never runs.
        /// </summary>
        private void AddTaskToScheduler(Action task)
        {
            Task.Factory
                .StartNew(task, CancellationToken.None, TaskCreationOptions.PreferFairness, taskScheduler)
                .IgnoreException();
        }
    }
}
