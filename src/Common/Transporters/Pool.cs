/*
 * Pools disposable objects, keeping released ones for reuse and disposing those that stay idle too
 * long. Each instance sits in either _workingInstance (handed out) or _idleInstance, both guarded
 * by _syncRoot. GetInstance reuses the most recently released idle instance or calls the factory;
 * ReleaseInstance moves the instance to the idle list and calls CollectIdleInstances. When idle
 * instances exceed the minimum, that call queues at most one StartCollect worker on the thread
 * pool. The worker waits up to idleTimeOut milliseconds on _stopCollectEvent and disposes the
 * surplus if nothing sets it. Dispose wakes the worker, closes the event and disposes every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cynorix.ClrExtension.Common.Transporters
{
    /// <summary>
    /// Thread safe object pool.
    /// </summary>
    /// <typeparam name="T">Type of pooled object.</typeparam>
    internal class Pool<T> : IDisposable where T : IDisposable
    {
        /// <summary>
        /// Defaults: keep at least one instance, and dispose the surplus after 5000 ms idle.
        /// </summary>
        private const int DefaultMinSize = 1;
        private const int DefaultIdleTimeOut = 5000;

        private readonly LinkedList<T> _workingInstance;
        private readonly LinkedList<T> _idleInstance;
        private readonly object _syncRoot;
        private readonly Func<T> _factoryMethod;
        
        private readonly int _minSize;
        private readonly int _idleTimeOut;
        /// <summary>
        /// Signals the collector. It becomes null once Dispose has run, and both StartCollect and
        /// CollectIdleInstances treat null as the disposed state.
        /// </summary>
        private ManualResetEvent _stopCollectEvent;
        /// <summary>
        /// True while a StartCollect worker is queued or running, so at most one exists at a time.
        /// </summary>
        private bool _isCollecting;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="factoryMethod">Delegate to create new instance.</param>
        /// <param name="minSize">Minimal size of the storage.</param>
        /// <param name="idleTimeOut">Idle time for free instances.</param>
        public Pool(Func<T> factoryMethod, int minSize, int idleTimeOut)
        {
            // Zero is allowed for both: minSize 0 lets every idle instance be disposed, and
            // idleTimeOut 0 ends the collector's wait at once.
            if (minSize < 0)
            {
                throw new ArgumentOutOfRangeException(@"minSize", @"Min size of the Pool should be greater or equla to zero.");
            }

            if (idleTimeOut < 0)
            {
                throw new ArgumentOutOfRangeException(@"idleTimeOut", @"Idle time out of the Pool should be greater or equla to zero.");
            }

            this._workingInstance = new LinkedList<T>();
            this._idleInstance = new LinkedList<T>();
            this._syncRoot = new object();
            this._stopCollectEvent = new ManualResetEvent(false);

            this._factoryMethod = factoryMethod;
            this._minSize = minSize;
            this._idleTimeOut = idleTimeOut;
        }

        /// <summary>
        /// Constructor with default param.
        /// </summary>
        /// <param name="factoryMethod">Delegate to create new instance.</param>
        public Pool(Func<T> factoryMethod)
            : this(factoryMethod, DefaultMinSize, DefaultIdleTimeOut)
        {
        }

        /// <summary>
        /// Get an objec instance from the pool.
        /// </summary>
        /// <returns>Instance.</returns>
        public T GetInstance()
        {
            lock (this._syncRoot)
            {
                T instance;

                if (this._idleInstance.Count == 0)
                {
                    // Get new instance from factory
                    instance = this._factoryMethod();
                }
                else
                {
                    // Get idle instance
                    instance = this._idleInstance.Last.Value;
                    // Taken from the end, so the most recently released instance is reused first.
                    this._idleInstance.RemoveLast();
                }

                this._workingInstance.AddLast(instance);
                return instance;
            }
        }

        /// <summary>
        /// Release an instance of object.
        /// </summary>
        /// <param name="instance">Released object.</param>
        public void ReleaseInstance(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(@"instance");
            }

            lock (this._syncRoot)
            {
                // LinkedList.Remove searches the list and deletes the first equal entry.
                this._workingInstance.Remove(instance);
                this._idleInstance.AddLast(instance);
            }

            // Runs after the move so the newly idle instance counts toward the surplus.
            this.CollectIdleInstances();
        }

        /// <summary>
        /// Gets disposed.
        /// </summary>
        public void Dispose()
        {
            if (this._stopCollectEvent != null)
            {
                // Set before taking the lock so a waiting collector wakes at once instead of
                // sitting out the timeout.
                this._stopCollectEvent.Set();
            }

            lock (this._syncRoot)
            {
                if (this._stopCollectEvent != null)
                {
                    this._stopCollectEvent.Close();
                    // Nulling the event under the lock is what the collector and
                    // CollectIdleInstances check in order to stop.
                    this._stopCollectEvent = null;
                }

                if (this._idleInstance.Count > 0)
                {
                    foreach (T each in this._idleInstance)
                    {
                        each.Dispose();
                    }

                    this._idleInstance.Clear();
                }

                if (this._workingInstance.Count > 0)
                {
                    // Instances still handed out are disposed too, because the pool owns every
                    // instance it created.
                    foreach (T each in this._workingInstance)
                    {
                        each.Dispose();
                    }

                    this._workingInstance.Clear();
                }
            }
        }

        private void CollectIdleInstances()
        {
            lock (this._syncRoot)
            {
                // If disposed, return.
                if (this._stopCollectEvent == null)
                {
                    this._isCollecting = false;
                    return;
                }

                bool hasRedundant = this.HasRedundantItem();
                if (!this._isCollecting)
                {
                    // Start collecting when has redundant items and nobody collect garbage.
                    if (hasRedundant)
                    {
                        ThreadPool.QueueUserWorkItem(StartCollect);
                        this._isCollecting = true;
                    }
                }
                else
                {
                    // Signal or reset the running collector.
                    if (hasRedundant)
                    {
                        // Wakes the running worker. In StartCollect, a signal that is still set
                        // when the worker takes the lock ends that worker without disposing
                        // anything.
                        this._stopCollectEvent.Set();
                    }
                    else
                    {
                        // Withdraws an earlier signal, so a worker that woke but then finds the
                        // event clear goes back to waiting.
                        this._stopCollectEvent.Reset();
                    }
                }
            }
        }

        private void StartCollect(object state)
        {
            while (true)
            {
                WaitHandle waitHandle;
                lock (this._syncRoot)
                {
                    waitHandle = this._stopCollectEvent;
                }

                bool isTimeout = false;
                if (waitHandle != null)
                {
                    try
                    {
                        // Times out after _idleTimeOut ms if nothing set the event, so isTimeout
                        // means no redundant release or Dispose happened during the wait.
                        isTimeout = !waitHandle.WaitOne(this._idleTimeOut, false);
                    }
                    catch (ObjectDisposedException)
                    {
                        // Dispose closed the event before the wait began; the check below exits.
                    }
                }

                lock (this._syncRoot)
                {
                    // If Disposed, exit.
                    if (this._stopCollectEvent == null)
                    {
                        this._isCollecting = false;
                        break;
                    }

                    if (isTimeout)
                    {
                        // Time out means some instance idled to long.
                        this.ClearRedundantItems();
                        // Cleared so the next worker's wait starts unsignaled.
                        this._stopCollectEvent.Reset();
                    }
                    else if (!this._stopCollectEvent.WaitOne(0, false))
                    {
                        // Only some instance return to pool, so continue wait and don't collect.
                        // Otherwise exit.
                        continue;
                    }

                    // Reached after a collection, or when the event is still set after waking.
                    // Either way the worker ends, and a later release may queue a new one.
                    this._isCollecting = false;
                    break;
                }
            }
        }

        private void ClearRedundantItems()
        {
            // Evaluated under the caller's lock. For example, minSize 1 with 0 working and 3 idle
            // gives min(3, 2) = 2, so one idle instance survives.
            int redundantCount = this.GetRedundantCount();
            for (int i = 0; i < redundantCount; i++)
            {
                // Disposes from the end of the list, so the most recently released instances go
                // first.
                T item = this._idleInstance.Last.Value;
                this._idleInstance.RemoveLast();
                item.Dispose();
            }
        }

        private bool HasRedundantItem()
        {
            return this.GetRedundantCount() > 0;
        }

        private int GetRedundantCount()
        {
            int totalCount = this._workingInstance.Count + this._idleInstance.Count;
            // Capped by the idle count because only idle instances may be disposed. The result is
            // negative when fewer than minSize instances exist in total, which the loop and
            // HasRedundantItem treat as none.
            return Math.Min(this._idleInstance.Count, totalCount - this._minSize);
        }
    }
}
