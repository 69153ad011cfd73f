/*
 * Runs queued tasks one at a time, in queue order, on a single dedicated background thread that
 * drains a BlockingCollection. Dispose stops further queuing, waits until the thread has run
 * everything already queued, then releases the collection; tasks queued afterwards are silently
 * dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lorvino.Bluetooth
{
    internal sealed class BluetoothClickerTaskScheduler : TaskScheduler, IDisposable
    {
        private Thread thread;
        private BlockingCollection<Task> tasks = new BlockingCollection<Task>();

        public BluetoothClickerTaskScheduler()
        {
            thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty and ends only once
                // CompleteAdding has been called and the queue is drained, which lets the thread
                // exit.
                foreach (Task t in tasks.GetConsumingEnumerable())
                {
                    TryExecuteTask(t);
                }
            });

            thread.Name = "BluetoothClickerSchedulerhread";
            // Marked background so the thread does not keep the process alive if Dispose is never
            // called.
            thread.IsBackground = true;
            thread.Start();
        }

        public override Int32 MaximumConcurrencyLevel
        {
            get
            {
                return 1;
            }
        }

        protected override void QueueTask(Task task)
        {
            try
            {
                // Add throws InvalidOperationException after CompleteAdding, and tasks is null
                // after Dispose; in both cases the task is dropped without running.
                tasks?.Add(task);
            }
            catch (InvalidOperationException)
            {

            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks?.ToArray() ?? new Task[0];
        }

        protected override Boolean TryExecuteTaskInline(Task task, Boolean taskWasPreviouslyQueued)
        {
            // Refusing inline execution from other threads keeps every task on the scheduler
            // thread and in queue order.
            if (Thread.CurrentThread != thread)
            {
                return false;
            }

            return TryExecuteTask(task);
        }

        public void Dispose()
        {
            if (thread != null)
            {
                tasks.CompleteAdding();
                thread.Join();
                tasks.Dispose();
                tasks = null;
                thread = null;
            }
        }
    }
}
