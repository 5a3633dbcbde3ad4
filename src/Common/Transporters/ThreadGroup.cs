/*
 * Runs queued callbacks on a fixed set of background threads, all started by the constructor.
 * QueueUserWorkItem adds an item under the queue lock and wakes one waiting thread. Each thread
 * takes items in FIFO order and runs them outside the lock. Dispose only sets a flag and wakes
 * every thread: the threads keep draining the queue and end once it is empty, so Dispose does not
 * wait for them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Cynorix.FrameComponent.Utilities
{
    /// <summary>
    /// A fixed number of named background threads working one queue of work items.
    /// </summary>
    internal sealed class ThreadGroup : IDisposable
    {
        private readonly Queue<KeyValuePair<WaitCallback, object>> _queue = new Queue<KeyValuePair<WaitCallback, object>>();
        private bool _disposed;

        public ThreadGroup(string name, int threadCount)
        {
            // With a threadCount of zero or less, no thread starts and queued items are never run.
            for (var i = 0; i < threadCount; ++i)
            {
                var thread = new Thread(this.Work) { Name = string.Format(CultureInfo.InvariantCulture, "{0} {1}", name, i), IsBackground = true };
                thread.Start();
            }
        }

        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            lock (this._queue)
            {
                if (this._disposed)
                {
                    throw new ObjectDisposedException(typeof(ThreadGroup).Name);
                }

                this._queue.Enqueue(new KeyValuePair<WaitCallback, object>(callback, state));
                Monitor.Pulse(this._queue);
            }
        }

        /// <summary>
        /// Lets the threads end once the queued items are done.
        /// </summary>
        public void Dispose()
        {
            lock (this._queue)
            {
                this._disposed = true;
                Monitor.PulseAll(this._queue);
            }
        }

        private void Work()
        {
            while (true)
            {
                KeyValuePair<WaitCallback, object> item;
                lock (this._queue)
                {
                    while (this._queue.Count == 0 && !this._disposed)
                    {
                        Monitor.Wait(this._queue);
                    }

                    // The queue can only be empty here after Dispose, because the wait loop above
                    // otherwise exits only once an item is there.
                    if (this._queue.Count == 0)
                    {
                        return;
                    }

                    item = this._queue.Dequeue();
                }

                item.Key(item.Value);
            }
        }
    }
}
