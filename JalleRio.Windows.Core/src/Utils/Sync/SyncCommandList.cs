using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// The sync commands waiting to run, in order, and the one running; at most one command per
    /// presentation is waiting. Thread safe.
    /// </summary>
    public class SyncCommandList : ISyncCommandList
    {
        private readonly object gate = new object();
        private readonly LinkedList<ISyncCommand> queued = new LinkedList<ISyncCommand>();
        private ISyncCommand running;

        public bool Contains(Lid lid)
        {
            lock (gate)
            {
                return (running != null && running.LorvinoDescriptor.Lid == lid) || FindQueued(lid) != null;
            }
        }

        /// <summary>
        /// Queues the command last; false (and not queued) when its presentation is already
        /// queued or running.
        /// </summary>
        public bool Add(ISyncCommand command)
        {
            lock (gate)
            {
                var lid = command.LorvinoDescriptor.Lid;
                if ((running != null && running.LorvinoDescriptor.Lid == lid) || FindQueued(lid) != null)
                {
                    return false;
                }

                queued.AddLast(command);
                return true;
            }
        }

        /// <summary>
        /// Queues the command before all others; a waiting command of the same presentation is
        /// dropped for it.
        /// </summary>
        public void AddFirst(ISyncCommand command)
        {
            lock (gate)
            {
                var waiting = FindQueued(command.LorvinoDescriptor.Lid);
                if (waiting != null)
                {
                    queued.Remove(waiting);
                }

                queued.AddFirst(command);
            }
        }

        /// <summary>
        /// Takes the first waiting command, which counts as running until
        /// <see cref="Finish"/>; null when none waits.
        /// </summary>
        public ISyncCommand TakeNext()
        {
            lock (gate)
            {
                running = queued.First?.Value;
                if (running != null)
                {
                    queued.RemoveFirst();
                }

                return running;
            }
        }

        public void Finish(ISyncCommand command)
        {
            lock (gate)
            {
                if (running == command)
                {
                    running = null;
                }
            }
        }

        /// <summary>
        /// Drops the waiting commands and returns them.
        /// </summary>
        public IReadOnlyList<ISyncCommand> Clear()
        {
            lock (gate)
            {
                var dropped = queued.ToList();
                queued.Clear();
                return dropped;
            }
        }

        private LinkedListNode<ISyncCommand> FindQueued(Lid lid)
        {
            for (var node = queued.First; node != null; node = node.Next)
            {
                if (node.Value.LorvinoDescriptor.Lid == lid)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
