/*
 * Local IAsyncResult for a remote asynchronous call, identified by a Guid. Configure must supply
 * the AsyncParameters before AsyncState, SetCompleted or ReportProgress are used, since each
 * dereferences them. SetCompleted records the flag, signals the wait handle and then runs the
 * completion callback; ReportProgress passes progress to the caller's delegate.
 */
using System;
using System.Threading;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AsyncResultRemoteProxy : IAsyncResult
    {
        private readonly bool _completedSynchronously;
        private AsyncParameters _asyncParameters;
        private bool _isCompleted;

        public AsyncResultRemoteProxy(System.Guid id, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
        {
            Id = id;
            // Created unsignaled; SetCompleted sets it, and as a manual-reset event it then stays
            // set for every waiter.
            AsyncWaitHandle = new ManualResetEvent(false);
            _completedSynchronously = false;
            _isCompleted = false;
        }

        #region IAsyncResult Members

        object IAsyncResult.AsyncState
        {
            get { return _asyncParameters.AsyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get;
            private set;
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }

        bool IAsyncResult.IsCompleted
        {
            get { return _isCompleted; }
        }

        #endregion

        public Guid Id
        {
            get;
            private set;
        }

        internal void Configure(AsyncParameters asyncParameters)
        {
            _asyncParameters = asyncParameters;
        }

        internal void SetCompleted(bool isCompleted)
        {
            // The flag is stored and the handle signaled before the callback runs, so a callback
            // that reads IsCompleted or waits on the handle sees completion.
            _isCompleted = isCompleted;
            ((ManualResetEvent)AsyncWaitHandle).Set();
            AsyncCallback callback = _asyncParameters.Callback;
            if (callback != null)
            {
                callback(this);
            }
        }

        internal void ReportProgress(Cynorix.ProgressInfo progressInfo)
        {
            System.Delegate progress = _asyncParameters.Progress;
            if (progress != null)
            {
                // The delegate receives exactly two arguments, progressInfo then AsyncState; a
                // delegate with another signature makes DynamicInvoke throw.
                progress.DynamicInvoke(new object[] {progressInfo, _asyncParameters.AsyncState});
            }
        }
    }
}
